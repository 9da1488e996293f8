/*
 * Carries tag lists and notes kept separately for work periods and break periods.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
	public class SourceLastPomodoroTag
	{
		public string[] LastWorkTags { get; set; }
		public string LastWorkNotes { get; set; }
		public string[] LastBreakTags { get; set; }
		public string LastBreakNotes { get; set; }
	}
}
