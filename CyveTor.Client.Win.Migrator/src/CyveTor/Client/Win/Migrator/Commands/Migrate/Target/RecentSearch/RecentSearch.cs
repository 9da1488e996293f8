/*
 * Pairs a search text with a timeline key. RecentSearches gathers these pairs into one array, and
 * the database class stores that array as a single document.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
	public class RecentSearch
	{
		public string SearchText { get; set; }
		public string TimelineKey { get; set; }

		public RecentSearch(string searchText, string timelineKey)
		{
			this.SearchText = searchText;
			this.TimelineKey = timelineKey;
		}
	}

	public class RecentSearches
	{
		public RecentSearch[] Searches { get; set; }

		public RecentSearches(RecentSearch[] searches)
		{
			this.Searches = searches;
		}
	}
}
