namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves
{
	/// <summary>The names of the timeline properties the plug-in reads.</summary>
	public static class MovesPluginClientData
	{
		public const string ActivateOnStartupPropertyKey = "ActivateOnStartup";
		public const string MapQuestKeyPropertyKey = "MapQuestKey";
	}
}
