/*
 * One source calendar: its name, its colour as an integer and its calendar id.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
	public class SourceOutlookCalendar
	{
		public string Name { get; set; }
		public int Color { get; set; }
		public string OutlookCalendarId { get; set; }
	}
}
