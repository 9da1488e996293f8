/*
 * Converts a serialized Exchange conversation-history calls configuration into target plugin
 * properties. The text is deserialized, and a null result yields false with a null map. Otherwise
 * the appointment subject and the Exchange server URL from Settings are stored under the plugin's
 * keys and true is returned.
 */
using System.Collections.Generic;
using Oblatix.CyveTor.Shared.Xml;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls
{
	public static class ExchangeConversationHistoryCallsHelper
	{
		public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
		{
			ExchangeConversationHistoryCallsTextData sourceTextData = new MemoryXmlSerializer<ExchangeConversationHistoryCallsTextData>().Deserialize(textData);

			if (sourceTextData == null)
			{
				properties = null;
				return false;
			}

			properties = new Dictionary<string, object>
			{
				{ ExchangeConversationHistoryCallsPluginClientData.AppointmentSubjectPropertyKey, sourceTextData.Settings.AppointmentSubject },
				{ ExchangeConversationHistoryCallsPluginClientData.ExchangeServerURLPropertyKey, sourceTextData.Settings.ExchangeServerURL }
			};
			return true;
		}
	}
}
