namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
	/// <summary>The ids of the tag source providers whose settings change in the migration.</summary>
	public static class WellKnownTagSourceProvider
	{
		public const string ServerTags = "CyveTor.TagSource.ServerTags";
		public const string MyProjectsData = "CyveTor.TagSource.MyProjectsData";
	}
}
