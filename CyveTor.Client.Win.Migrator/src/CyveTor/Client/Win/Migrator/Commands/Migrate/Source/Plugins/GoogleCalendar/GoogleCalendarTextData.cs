/*
 * A calendar timeline's stored data: its view timeline key, a start-up switch and the chosen
 * calendars.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar
{
	public class GoogleCalendarTextData
	{
		public string ViewTimelineKey { get; set; }
		public bool ActivateOnStartup { get; set; }
		public string[] Calendars { get; set; }
	}
}
