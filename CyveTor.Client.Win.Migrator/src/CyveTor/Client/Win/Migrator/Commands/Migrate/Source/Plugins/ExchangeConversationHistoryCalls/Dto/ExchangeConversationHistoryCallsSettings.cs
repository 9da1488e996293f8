/*
 * Stored settings of the conversation-history calls source: an appointment subject and a server
 * address.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
	public class ExchangeConversationHistoryCallsSettings
	{
		public string AppointmentSubject { get; set; }
		public string ExchangeServerURL { get; set; }
	}
}
