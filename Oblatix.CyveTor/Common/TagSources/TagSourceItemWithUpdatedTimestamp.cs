using Shared.Storage;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// A tag combination with the position in its source's changes at which it last changed.
    /// </summary>
    public class TagSourceItemWithUpdatedTimestamp : TagSourceItem
    {
        public RandomSequence UpdatedTimestamp { get; set; }
    }
}
