/*
 * Wraps the calls settings as the source's text data holds them.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
	public class ExchangeConversationHistoryCallsTextData
	{
		public ExchangeConversationHistoryCallsSettings Settings { get; set; }
	}
}
