namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// A tag source of a plug-in, found by its service id.
    /// </summary>
    public class TagSourceProvider
    {
        public TagSourceProvider(ServiceInfo serviceInfo, ITagSource tagSource)
        {
            ServiceInfo = serviceInfo;
            TagSource = tagSource;
        }

        public ServiceInfo ServiceInfo { get; }

        public ITagSource TagSource { get; }
    }
}
