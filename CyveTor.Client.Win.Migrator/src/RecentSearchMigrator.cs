/*
 * Turns the source's recent searches into the new format, keeping only searches whose timeline was
 * migrated and pointing each one at its new timeline's key.
 */
using System.Collections.Generic;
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
		var sourceRecentSearches = sourceDatabase.GetRecentSearches(cancellationToken);
		// When the source has no recent searches at all, the caller gets null rather than an empty
		// list.
		if (sourceRecentSearches is null)
			return null;

		var targetRecentSearches = sourceRecentSearches.Searches.Select(sourceRecentSearch =>
		                                                                {
			                                                                // GetValueOrDefault gives null for a timeline id
			                                                                // that is missing from the migration map.
			                                                                var viewTimeline = migrationInfo.SourceTimelineIdToTargetTimelineMap.GetValueOrDefault(sourceRecentSearch.TimelineKeyId);
			                                                                if (viewTimeline != null)
				                                                                return new RecentSearch(sourceRecentSearch.SearchText, viewTimeline.TimelineKey);

			                                                                // Such searches become null and the Where below
			                                                                // drops them, so the result keeps the source order
			                                                                // minus the unmapped ones.
			                                                                return null;
		                                                                }).Where(x => x != null);

		return new RecentSearches(targetRecentSearches.ToArray());
	}
}
