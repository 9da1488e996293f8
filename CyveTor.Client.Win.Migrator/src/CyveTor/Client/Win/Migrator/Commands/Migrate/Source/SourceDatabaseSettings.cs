/*
 * Immutable holder for three values that identify a source database: an id, an instance name and a
 * nullable flag about that instance name. The constructor stores each argument unchanged, and
 * nothing is checked.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceDatabaseSettings
	{
		readonly string _DatabaseId;
		readonly string _InstanceName;
		/// <summary>
		/// Nullable, so a caller can leave this unanswered instead of choosing true or false.
		/// </summary>
		readonly bool? _IsDefaultInstanceName;

		public string DatabaseId
		{
			get { return _DatabaseId; }
		}

		public string InstanceName
		{
			get { return _InstanceName; }
		}

		public bool? IsDefaultInstanceName
		{
			get { return _IsDefaultInstanceName; }
		}

		public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
		{
			_DatabaseId = databaseId;
			_InstanceName = instanceName;
			_IsDefaultInstanceName = isDefaultInstanceName;
		}
	}
}
