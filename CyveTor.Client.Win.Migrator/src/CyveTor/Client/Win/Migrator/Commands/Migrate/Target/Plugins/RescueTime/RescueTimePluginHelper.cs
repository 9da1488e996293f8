/*
 * Turns the plug-in's settings text into timeline properties through the shared helper, and always
 * returns true.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.RescueTime
{
	public static class RescueTimePluginHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			properties = TimelineSettingsHelper.ToProperties(textData);
			return true;
		}
	}
}
