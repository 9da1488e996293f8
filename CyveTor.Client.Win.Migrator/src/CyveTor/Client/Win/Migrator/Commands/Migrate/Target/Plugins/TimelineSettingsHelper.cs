using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins
{
	public static class TimelineSettingsHelper
	{
		/// <summary>The properties of a timeline whose plug-in keeps its settings as the values of its settings text.</summary>
		public static Dictionary<string, object> ToProperties(string textData)
		{
			return SourceEntityTextDataHelper.GetMappedValuesFromTextData(textData, new Dictionary<int, int>()).ToDictionary(p => p.Key, p => p.Value);
		}
	}
}
