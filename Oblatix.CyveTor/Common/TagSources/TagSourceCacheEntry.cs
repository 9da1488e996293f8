namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// The tags that a tag source instance last read.
    /// </summary>
    public class TagSourceCacheEntry
    {
        public TagSourceItem[] Items { get; set; }

        public string Timestamp { get; set; }

        public bool IsApproved { get; set; }
    }
}
