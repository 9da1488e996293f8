/*
 * Stored settings of an Exchange calendar timeline: an import range value, the server address and
 * two appointment switches.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
	public class ExchangeCalendarSettings
	{
		public int ImportByDateRangeValue { get; set; }
		public string ExchangeServerURL { get; set; }
		public bool MergeDuplicateAppointments { get; set; }
		public bool NotifyOfUnregularAppointments { get; set; }
	}
}
