/*
 * Names the property keys under which the Exchange calendar plug-in keeps its settings on a
 * timeline: a date range, the server URL and two appointment switches.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class ExchangeCalendarPluginClientData
	{
		public const string ImportByDateRangeValuePropertyKey = "ImportByDateRangeValue";
		public const string ExchangeURLPropertyKey = "ExchangeURL";
		public const string MergeDuplicateAppointmentsPropertyKey = "MergeDuplicateAppointments";
		public const string NotifyOfUnregularAppointmentsPropertyKey = "NotifyOfUnregularAppointments";
	}
}
