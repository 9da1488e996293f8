namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class GoogleCalendarPluginClientData
	{
		public const string ActivateOnStartupPropertyKey = "ActivateOnStartup";
		public const string CalendarsPropertyKey = "Calendars";
	}
}
