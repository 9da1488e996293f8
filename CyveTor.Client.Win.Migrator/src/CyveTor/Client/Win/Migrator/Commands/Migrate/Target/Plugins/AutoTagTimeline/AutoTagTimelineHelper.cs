/*
 * Turns a serialized AutoTagTimeline settings string into a property map for the target plugin.
 * The text is deserialized into AutoTagTimelineTextData. If that gives null, the method returns
 * false with a null map; otherwise it fills the map and returns true.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline
{
	public static class AutoTagTimelineHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			AutoTagTimelineTextData sourceTextData = new MemoryXmlSerializer<AutoTagTimelineTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				properties = null;
				return false;
			}

			// Four entries are always written, and a null CleanupDepth becomes 30, so a source
			// without that value yields 30 while an explicit 10 stays 10.
			properties = new Dictionary<string, object>
			{
				{AutoTagTimelinePluginClientData.ActivateOnStartupSwitchPropertyKey, sourceTextData.ActivateOnStartupSwitch},
				{AutoTagTimelinePluginClientData.CleanupSwitchPropertyKey, sourceTextData.CleanupSwitch},
				{AutoTagTimelinePluginClientData.SourceTimelineKeyPropertyKey, sourceTextData.SourceTimelineKey},
				{AutoTagTimelinePluginClientData.CleanupDepthPropertyKey, sourceTextData.CleanupDepth ?? 30}
			};

			// Each of the five import and reset switches is added only when its value equals true;
			// false or null leaves the key out of the map entirely, so whoever reads the map must
			// treat a missing key as not set.
			if (sourceTextData.ImportAwayData == true)
			{
				properties.Add(AutoTagTimelinePluginClientData.ImportAwayDataSwitchPropertyKey, sourceTextData.ImportAwayData);
			}

			if (sourceTextData.ImportCurrentVisibleData == true)
			{
				properties.Add(AutoTagTimelinePluginClientData.ImportCurrentVisibleDataSwitchPropertyKey, sourceTextData.ImportCurrentVisibleData);
			}

			if (sourceTextData.ImportIdleData == true)
			{
				properties.Add(AutoTagTimelinePluginClientData.ImportIdleDataSwitchPropertyKey, sourceTextData.ImportIdleData);
			}

			if (sourceTextData.ImportUnconfirmedData == true)
			{
				properties.Add(AutoTagTimelinePluginClientData.ImportUnconfirmedDataSwitchPropertyKey, sourceTextData.ImportUnconfirmedData);
			}

			if (sourceTextData.ResetOnImportSwitch == true)
			{
				properties.Add(AutoTagTimelinePluginClientData.ResetOnImportSwitchPropertyKey, sourceTextData.ResetOnImportSwitch);
			}

			return true;
		}
	}
}
