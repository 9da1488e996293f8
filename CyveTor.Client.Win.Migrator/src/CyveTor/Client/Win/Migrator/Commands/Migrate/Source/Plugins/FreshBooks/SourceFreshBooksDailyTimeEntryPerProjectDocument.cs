/*
 * Records, for one timeline object and export application, the ids of the time entries the plug-in
 * owns.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
	public class SourceFreshBooksDailyTimeEntryPerProjectDocument
	{
		public string TimelineObjectKey { get; set; }
		public string ExportApplicationId { get; set; }
		public string[] PluginOwnedTimeEntryIds { get; set; }
	}
}
