/*
 * Target-format FreshBooks tag source settings that FreshBooksHelper fills and serializes into
 * SerializedSettings. The property names become the JSON names, so renaming one changes the stored
 * format.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksTagSourceSettings
    {
        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials { get; set; }
        public FreshBooksProjectDto[] ProjectModelItems { get; set; }
        public System.DateTime? LastWorkUpdateFrom { get; set; }
        public System.DateTime? LastWorkUpdateTo { get; set; }
        public bool EnableRounding { get; set; }
        public bool NeverRoundToZero { get; set; }
        public int RoundingPrecisionInMinutes { get; set; }
        public Oblatix.CyveTor.Shared.TimeSheet.RoundingOption RoundingOption { get; set; }
        public FreshBooksSyncGroupOption GroupByOption { get; set; }
        /// <summary>
        /// Per-project daily time entry records, each keyed by Index and listing the time entry ids
        /// it owns.
        /// </summary>
        public FreshBooksDailyTimeEntryPerProjectDocument[] Documents { get; set; }
    }
}
