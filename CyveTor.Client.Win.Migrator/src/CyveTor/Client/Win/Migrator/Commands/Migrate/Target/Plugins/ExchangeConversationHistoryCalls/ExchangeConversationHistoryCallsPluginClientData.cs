namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class ExchangeConversationHistoryCallsPluginClientData
	{
		public const string AppointmentSubjectPropertyKey = "AppointmentSubject";
		public const string ExchangeServerURLPropertyKey = "ExchangeServerURL";
	}
}
