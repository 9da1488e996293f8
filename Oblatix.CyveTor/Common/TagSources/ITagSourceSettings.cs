namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// The settings of a tag source instance; each tag source has its own kind.
    /// </summary>
    public interface ITagSourceSettings
    {
    }
}
