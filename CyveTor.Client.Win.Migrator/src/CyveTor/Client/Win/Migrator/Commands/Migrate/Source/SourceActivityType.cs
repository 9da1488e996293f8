namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>The kind of an activity, kept as its number.</summary>
	public enum SourceActivityType
	{
	}
}
