/*
 * Picks a helper for a source timeline based on its type name. The helper produces the target view
 * key, address, schema name and properties. Every output first gets the source's own value, and
 * properties starts as null, so each helper only overwrites what it changes. The returned bool is
 * the helper's result, and unknown types pass through unchanged.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutomaticZoom;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.CyveTorServer;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.RescueTime;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Spotify;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.UpworkTime;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
	public static class TimelinePluginsHelper
	{
		public static bool MigrateTargetValues(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, out string viewTimelineKey, out string sourceAddress, out string schemaName, out Dictionary<string, object> properties)
		{
			viewTimelineKey = timelineKey;
			schemaName = sourceTimeline.TypeName;
			properties = null;
			sourceAddress = sourceTimeline.SourceAddress;

			switch (sourceTimeline.TypeName)
			{
				case Plugins.Directory.DirectoryPluginFactory.FullName:
				// ServerTimelineHelper replaces both viewTimelineKey and sourceAddress and may
				// reject the timeline.
				return ServerTimelineHelper.MigrateTargetValues(sourceTimeline, out viewTimelineKey, out sourceAddress, migrationInfo);

				case Plugins.Skype.SkypePluginFactory.FullName:
				return SkypeCallsHelper.MigrateTargetValues(out schemaName);

				case Plugins.RescueTime.RescueTimePluginFactory.FullName:
				return RescueTimePluginHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

				// This second RescueTime type-name constant goes to the same helper with the same
				// arguments.
				case Plugins.RescueTime.RescueTimePluginFactory.FullNameCaseError:
				return RescueTimePluginHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

				case Plugins.CyveTorServer.CyveTorServerPluginFactory.FullName:
				return CyveTorServerPluginHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

				case Plugins.UpworkTime.UpworkTimePluginFactory.FullName:
				// These are passed by ref, so the helper sees the preset view key and null
				// properties and may keep either one.
				return UpworkTimePluginHelper.MigrateTargetValues(sourceTimeline.TextData, ref viewTimelineKey, ref properties);

				case Plugins.AutomaticZoom.AutomaticZoomPluginFactory.FullName:
				return AutomaticZoomPluginHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

				case Plugins.Spotify.SpotifyPluginFactory.FullName:
				return SpotifyPluginHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);

				// Any other type name succeeds with the defaults set above.
				default:
				return true;
			}
		}
	}
}
