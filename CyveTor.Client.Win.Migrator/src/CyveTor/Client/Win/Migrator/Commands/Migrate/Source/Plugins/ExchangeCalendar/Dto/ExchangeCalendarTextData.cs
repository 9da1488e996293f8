/*
 * Wraps the calendar settings as the source's text data holds them.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
	public class ExchangeCalendarTextData
	{
		public ExchangeCalendarSettings Settings { get; set; }
	}
}
