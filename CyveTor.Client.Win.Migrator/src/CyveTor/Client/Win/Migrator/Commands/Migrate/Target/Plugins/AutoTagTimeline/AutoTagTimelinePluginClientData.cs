/*
 * Names the property keys under which the auto-tag timeline plug-in's settings are stored on a
 * timeline.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class AutoTagTimelinePluginClientData
	{
		/// <summary>
		/// Each constant's value is the stored key itself, so changing a value changes which stored
		/// property the plug-in reads.
		/// </summary>
		public const string ActivateOnStartupSwitchPropertyKey = "ActivateOnStartupSwitch";
		public const string CleanupSwitchPropertyKey = "CleanupSwitch";
		public const string SourceTimelineKeyPropertyKey = "SourceTimelineKey";
		public const string CleanupDepthPropertyKey = "CleanupDepth";
		public const string ImportAwayDataSwitchPropertyKey = "ImportAwayDataSwitch";
		public const string ImportCurrentVisibleDataSwitchPropertyKey = "ImportCurrentVisibleDataSwitch";
		public const string ImportIdleDataSwitchPropertyKey = "ImportIdleDataSwitch";
		public const string ImportUnconfirmedDataSwitchPropertyKey = "ImportUnconfirmedDataSwitch";
		public const string ResetOnImportSwitchPropertyKey = "ResetOnImportSwitch";
	}
}
