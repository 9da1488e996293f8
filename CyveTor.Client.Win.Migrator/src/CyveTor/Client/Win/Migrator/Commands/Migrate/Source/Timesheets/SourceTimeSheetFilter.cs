/*
 * Carries a source timesheet's filter: a tag sequence, an exact-match switch and tag ids.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceTimeSheetFilter
	{
		public string TagSequence { get; set; }
		public bool ExactMatch { get; set; }
		public string[] TagIds { get; set; }
	}
}
