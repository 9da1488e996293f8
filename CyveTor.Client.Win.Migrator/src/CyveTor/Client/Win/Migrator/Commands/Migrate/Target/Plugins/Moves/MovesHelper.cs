/*
 * Deserializes Moves plugin settings text. When that yields an object, it returns true with a map
 * holding the startup switch and the MapQuest key; a null result gives false and a null map.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves
{
	public static class MovesHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			MovesTextData sourceTextData = new MemoryXmlSerializer<MovesTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				properties = null;
				return false;
			}

			properties = new Dictionary<string, object>
			{
				{ MovesPluginClientData.ActivateOnStartupPropertyKey, sourceTextData.ActivateOnStartup },
				{ MovesPluginClientData.MapQuestKeyPropertyKey, sourceTextData.MapQuestKey }
			};
			return true;
		}
	}
}
