using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;

class RecentSearchMigrator
{
	public static RecentSearches MigrateRecentSearches(SourceDatabaseReader sourceDatabase, MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		var sourceRecentSearches = sourceDatabase.ReadRecentSearches(cancellationToken);
		if (sourceRecentSearches is null)
			return null;

		var targetRecentSearches = sourceRecentSearches.Searches.Select(sourceRecentSearch =>
		                                                                {
			                                                                var viewTimeline = migrationInfo.ViewTimelineMap.GetValueOrDefault(sourceRecentSearch.TimelineKeyId);
			                                                                if (viewTimeline != null)
				                                                                return new RecentSearch(sourceRecentSearch.SearchText, viewTimeline.Key);

			                                                                return null;
		                                                                }).Where(x => x != null);

		return new RecentSearches(targetRecentSearches.ToArray());
	}
}
