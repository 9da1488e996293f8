namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Directory
{
	/// <summary>The plug-in's factory, by the name the source database gives a timeline's plug-in type.</summary>
	public static class DirectoryPluginFactory
	{
		public const string FullName = "Plugins.Directory.DirectoryPluginFactory";
	}
}
