/*
 * Deserializes Outlook calendar settings text, and a null result yields false with a null map.
 * Otherwise the categories switch and the calendars value are stored under the plugin's two keys
 * and true is returned.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.OutlookCalendar;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar
{
	public static class OutlookCalendarHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			OutlookCalendarTextData sourceTextData = new MemoryXmlSerializer<OutlookCalendarTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				properties = null;
				return false;
			}

			properties = new Dictionary<string, object>
			{
				{ OutlookCalendarPluginClientData.ShowCategoriesSwitchPropertyKey, sourceTextData.ShowCategoriesSwitch },
				{ OutlookCalendarPluginClientData.CalendarsPropertyKey, sourceTextData.Calendars }
			};
			return true;
		}
	}
}
