namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// One tag combination of a tag source, with its notes.
    /// </summary>
    public class TagSourceItem
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }
}
