namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// Names a service that a plug-in provides.
    /// </summary>
    public class ServiceInfo
    {
        public ServiceInfo(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
