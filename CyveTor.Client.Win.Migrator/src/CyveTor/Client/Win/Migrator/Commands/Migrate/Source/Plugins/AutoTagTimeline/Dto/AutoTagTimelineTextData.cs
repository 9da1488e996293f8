/*
 * Stored data of an auto-tag timeline in the source: two switches, the key of the timeline it
 * reads from, and nullable import and cleanup options that may be absent.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
	public class AutoTagTimelineTextData
	{
		public bool ActivateOnStartupSwitch { get; set; }
		public bool CleanupSwitch { get; set; }
		public string SourceTimelineKey { get; set; }
		public int? CleanupDepth { get; set; }
		public bool? ImportAwayData { get; set; }
		public bool? ImportCurrentVisibleData { get; set; }
		public bool? ImportIdleData { get; set; }
		public bool? ImportUnconfirmedData { get; set; }
		public bool? ResetOnImportSwitch { get; set; }
	}
}
