/*
 * A calendar timeline's stored data: a categories switch and its calendars.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar
{
	public class OutlookCalendarTextData
	{
		public bool ShowCategoriesSwitch { get; set; }
		public SourceOutlookCalendar[] Calendars { get; set; }
	}
}
