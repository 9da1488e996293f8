namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class OutlookCalendarPluginClientData
	{
		public const string ShowCategoriesSwitchPropertyKey = "UseCategories";
		public const string CalendarsPropertyKey = "OutlookCalendars";
	}
}
