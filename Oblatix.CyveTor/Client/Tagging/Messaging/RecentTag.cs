using Shared.Storage;

namespace Oblatix.CyveTor.Client.Tagging.Messaging
{
    /// <summary>
    /// A tag combination recently used on the tag timeline, with its notes and the position of its last change.
    /// </summary>
    public class RecentTag
    {
        public string[] TagCombination { get; set; }

        public string Notes { get; set; }

        public RandomSequence ChangeSequence { get; set; }
    }
}
