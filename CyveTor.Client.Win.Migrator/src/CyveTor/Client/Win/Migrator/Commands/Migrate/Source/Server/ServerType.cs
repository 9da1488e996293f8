/*
 * Kinds of source server; Unknown is zero and is the value when none is set.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
	public enum ServerType
	{
		Unknown,
		Oblatix
	}
}
