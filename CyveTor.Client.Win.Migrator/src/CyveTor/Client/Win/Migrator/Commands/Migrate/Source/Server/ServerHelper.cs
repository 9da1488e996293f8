namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
	public static class ServerHelper
	{
		/// <summary>A server of the program's own, not one reached through an integration.</summary>
		public static bool IsCyveTorCoreServer(SourceServer server)
		{
			return string.IsNullOrEmpty(server.IntegrationId);
		}
	}
}
