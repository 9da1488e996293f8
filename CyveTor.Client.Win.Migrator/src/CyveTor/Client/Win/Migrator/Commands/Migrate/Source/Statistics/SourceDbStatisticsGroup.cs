/*
 * Holds one row of the source database's StatisticsGroup table, with the table name kept beside
 * the columns it maps.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
	public class SourceDbStatisticsGroup
	{
		public const string TableName = "StatisticsGroup";

		public int StatisticsId { get; set; }
		public int ParentGroupId { get; set; }
		public string ParentGroupImportDateTime { get; set; }
		public int GroupId { get; set; }
		public string GroupImportDateTime { get; set; }
		public int GroupIndex { get; set; }
		public int ParentIndex { get; set; }
		public int FolderId { get; set; }
		public string Name { get; set; }
		public int FirstImportedDate { get; set; }
		public int LastImportedDate { get; set; }
		/// <summary>
		/// Nullable, so a row may leave the imported count and the compact value empty.
		/// </summary>
		public int? ImportedStatisticsCount { get; set; }
		public int? Compact { get; set; }
	}
}
