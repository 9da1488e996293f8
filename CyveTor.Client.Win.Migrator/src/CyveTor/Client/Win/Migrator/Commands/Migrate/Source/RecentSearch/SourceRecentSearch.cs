/*
 * One recent search: its text and the numeric id of its timeline key.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
	public class SourceRecentSearch
	{
		public string SearchText { get; set; }
		public int TimelineKeyId { get; set; }
	}
}
