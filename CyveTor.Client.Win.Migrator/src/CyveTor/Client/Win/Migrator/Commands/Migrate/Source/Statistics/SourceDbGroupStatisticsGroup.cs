/*
 * Mutable row object for the GroupStatisticsGroup table. It ties a statistics entry, through
 * GroupStatisticsId, to nullable group and folder ids, together with a parent group id and two
 * index values.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
	public class SourceDbGroupStatisticsGroup
	{
		public const string TableName = "GroupStatisticsGroup";

		/// <summary>
		/// These three are plain ints with no checks; they read 0 until assigned.
		/// </summary>
		public int ParentGroupId { get; set; }
		public int GroupIndex { get; set; }
		public int ParentIndex { get; set; }

		private int _GroupStatisticsGroupId;
		private int _GroupStatisticsId;
		/// <summary>
		/// Nullable ids; null leaves the link unset instead of pointing at id 0.
		/// </summary>
		private int? _GroupId;
		private int? _FolderId;

		public int GroupStatisticsGroupId
		{
			get { return _GroupStatisticsGroupId; }
			set { _GroupStatisticsGroupId = value; }
		}

		public int GroupStatisticsId
		{
			get { return _GroupStatisticsId; }
			set { _GroupStatisticsId = value; }
		}

		public int? GroupId
		{
			get { return _GroupId; }
			set { _GroupId = value; }
		}

		public int? FolderId
		{
			get { return _FolderId; }
			set { _FolderId = value; }
		}
	}
}
