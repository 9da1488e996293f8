/*
 * A timeline plug-in's stored data: a start-up switch and a map-service key.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves
{
	public class MovesTextData
	{
		public bool ActivateOnStartup { get; set; }
		public string MapQuestKey { get; set; }
	}
}
