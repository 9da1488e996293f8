/*
 * Rewrites a directory timeline's address for the target. The address must have three
 * slash-separated parts, and the first must be a source server id that maps to a target server.
 * The third part is the timeline key, and it is rejected if an already mapped timeline uses it.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline
{
	using System;
	using System.Linq;
	using Source;

	public static class ServerTimelineHelper
	{
		public static bool MigrateTargetValues(SourceTimeline sourceTimeline, out string timelineKey, out string sourceAddress, MigrationInfo migrationInfo)
		{
			timelineKey = null;
			sourceAddress = sourceTimeline.SourceAddress;

			var split = sourceAddress.Split('/', StringSplitOptions.None);
			// For example, "7/x/abc" with 7 mapped to 12 becomes "12/TimelineCloud/abc"; the
			// middle part is ignored.
			if (split.Length != 3)
				return false;

			if (!int.TryParse(split[0], out var sourceServerId))
				return false;

			if (!migrationInfo.SourceServerIdToTargetServerIdMap.TryGetValue(sourceServerId, out var serverId))
				return false;

			var serverTimelineKey = split[2];
			// The key is set before the duplicate check, so callers also get it when false is
			// returned.
			timelineKey = serverTimelineKey;
			if (migrationInfo.SourceTimelineIdToTargetTimelineMap.Values.Any(x => x.TimelineKey == serverTimelineKey))
				return false;

			sourceAddress = $"{serverId}/TimelineCloud/{timelineKey}";
			return true;
		}
	}
}
