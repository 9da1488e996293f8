/*
 * Settable tag array, notes and pin position for one pinned entry.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags
{
    public class PinnedTag
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public int PinIndex { get; set; }
    }
}
