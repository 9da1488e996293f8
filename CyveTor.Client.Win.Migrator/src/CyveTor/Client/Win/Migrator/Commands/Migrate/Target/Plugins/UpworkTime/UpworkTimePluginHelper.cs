/*
 * Turns the plug-in's settings text into timeline properties and always returns true; the view
 * timeline key passes through unchanged.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.UpworkTime
{
	public static class UpworkTimePluginHelper
	{
		public static bool MigrateTargetValues(string textData, ref string viewTimelineKey, ref Dictionary<string, object> properties)
		{
			properties = TimelineSettingsHelper.ToProperties(textData);
			return true;
		}
	}
}
