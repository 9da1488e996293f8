using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutomaticZoom
{
	public static class AutomaticZoomPluginHelper
	{
		/// <summary>The timeline's properties: the values of its settings text.</summary>
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			properties = SourceEntityTextDataHelper.GetMappedValuesFromTextData(textData, new Dictionary<int, int>()).ToDictionary(p => p.Key, p => p.Value);
			return true;
		}
	}
}
