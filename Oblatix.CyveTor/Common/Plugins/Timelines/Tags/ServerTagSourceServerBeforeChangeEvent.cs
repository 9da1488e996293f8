namespace Oblatix.CyveTor.Common.Plugins.Timelines.Tags
{
    /// <summary>
    /// Raised before the server tag source changes to another server (the names are the servers' addresses).
    /// </summary>
    public class ServerTagSourceServerBeforeChangeEvent
    {
        public ServerTagSourceServerBeforeChangeEvent(string newServerName, string oldServerName)
        {
            NewServerName = newServerName;
            OldServerName = oldServerName;
        }

        public string NewServerName { get; }

        public string OldServerName { get; }
    }
}
