namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	/// <summary>Where an activity came from: the type and key of its source, and what is known of it.</summary>
	public class SourceActivitySource
	{
		public SourceActivitySource(string type, string key, string info)
		{
			Type = type;
			Key = key;
			Info = info;
		}

		public string Type { get; }
		public string Key { get; }
		public string Info { get; }
	}
}
