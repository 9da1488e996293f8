/*
 * Holds one row of the source TopStatistics table; GroupId is nullable, so a row may have no
 * group.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
	public class SourceDbTopStatistics
	{
		public const string TableName = "TopStatistics";

		public int ItemId { get; set; }
		public string ItemType { get; set; }
		public string ImportDateTime { get; set; }
		public int ItemCount { get; set; }
		public int? GroupId { get; set; }
	}
}
