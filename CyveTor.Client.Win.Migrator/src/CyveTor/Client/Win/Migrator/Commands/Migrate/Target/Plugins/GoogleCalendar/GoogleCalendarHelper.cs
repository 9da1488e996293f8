/*
 * Converts serialized Google calendar settings into target plugin properties and hands back the
 * view timeline key through its own out parameter. On a null deserialization result both outputs
 * are null and false is returned.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.GoogleCalendar;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar
{
	public static class GoogleCalendarHelper
	{
		public static bool MigrateTargetValues(string textData, out string viewTimelineKey, out Dictionary<string, object> properties)
		{
			GoogleCalendarTextData sourceTextData = new MemoryXmlSerializer<GoogleCalendarTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				viewTimelineKey = null;
				properties = null;
				return false;
			}

			viewTimelineKey = sourceTextData.ViewTimelineKey;
			// Only the startup switch and the calendars go into the map; the timeline key is
			// returned beside it, not inside it.
			properties = new Dictionary<string, object>
			{
				{ GoogleCalendarPluginClientData.ActivateOnStartupPropertyKey, sourceTextData.ActivateOnStartup },
				{ GoogleCalendarPluginClientData.CalendarsPropertyKey, sourceTextData.Calendars }
			};
			return true;
		}
	}
}
