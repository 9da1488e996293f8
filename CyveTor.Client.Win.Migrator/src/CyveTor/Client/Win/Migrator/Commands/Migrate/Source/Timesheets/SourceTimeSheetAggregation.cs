/*
 * Carries a source timesheet's aggregation options; the repeating-hours limit is nullable and may
 * be absent.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceTimeSheetAggregation
	{
		public bool AggregateTags { get; set; }
		public double? AggregateRepeatingHoursTo { get; set; }
		public int AggregateRepeatingTo { get; set; }
		public bool ForceTagRepeating { get; set; }
	}
}
