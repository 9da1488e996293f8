/*
 * Carries the name of the source's last active tag controller.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
	public class SourceLastActiveTagController
	{
		public string Name { get; set; }
	}
}
