namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// The server the client works with, as the settings hold it (setting "MasterServer").
    /// </summary>
    public class SettingsServer
    {
        public string Id { get; set; }

        public string Url { get; set; }

        /// <summary>Seconds between two reads of the server's tags; the default when null.</summary>
        public int? TagRefreshInterval { get; set; }
    }
}
