/*
 * Maps a serialized Exchange calendar configuration onto target plugin properties. The string is
 * deserialized into ExchangeCalendarTextData, and a null result gives false and a null map.
 * Otherwise four values are read from its Settings object, stored under the plugin's keys, and
 * true is returned.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar
{
	public static class ExchangeCalendarHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			ExchangeCalendarTextData sourceTextData = new MemoryXmlSerializer<ExchangeCalendarTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				properties = null;
				return false;
			}

			// Values are stored as read, with no defaults; note that the server URL from
			// ExchangeServerURL goes under ExchangeURLPropertyKey.
			properties = new Dictionary<string, object>
			{
				{ExchangeCalendarPluginClientData.ImportByDateRangeValuePropertyKey, sourceTextData.Settings.ImportByDateRangeValue},
				{ExchangeCalendarPluginClientData.ExchangeURLPropertyKey, sourceTextData.Settings.ExchangeServerURL},
				{ExchangeCalendarPluginClientData.MergeDuplicateAppointmentsPropertyKey, sourceTextData.Settings.MergeDuplicateAppointments},
				{ExchangeCalendarPluginClientData.NotifyOfUnregularAppointmentsPropertyKey, sourceTextData.Settings.NotifyOfUnregularAppointments}
			};
			return true;
		}
	}
}
