namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.RescueTime
{
	/// <summary>The plug-in's factory, by the name the source database gives a timeline's plug-in type.</summary>
	public static class RescueTimePluginFactory
	{
		public const string FullName = "Plugins.RescueTime.RescueTimePluginFactory";

		/// <summary>The same name in other letter case, as it also stands in source databases.</summary>
		public const string FullNameCaseError = "plugins.rescuetime.rescuetimepluginfactory";
	}
}
