namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// Keeps the tags that each tag source instance last read, with the timestamp of their source.
    /// </summary>
    public interface ITagSourceCache
    {
        void Update(int instanceId, TagSourceItem[] items, string timestamp, bool isApproved);
    }
}
