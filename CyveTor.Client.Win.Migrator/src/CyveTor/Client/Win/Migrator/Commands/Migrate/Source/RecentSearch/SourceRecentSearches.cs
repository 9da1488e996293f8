/*
 * Holds the source's recent searches as one array.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
	public class SourceRecentSearches
	{
		public SourceRecentSearch[] Searches { get; set; }
	}
}
