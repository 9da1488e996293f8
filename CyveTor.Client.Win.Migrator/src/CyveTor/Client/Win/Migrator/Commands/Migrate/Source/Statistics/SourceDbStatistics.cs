/*
 * One row of the source database's statistics table, whose name TableName holds. The row carries
 * the computer name and memo, folder and group links, start and end times with a duration as a
 * long, the statistics group and timeline, a name, position and interval text, and a compact flag.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
	public class SourceDbStatistics
	{
		public const string TableName = "Statistics";

		public int Id { get; set; }
		public string ComputerName { get; set; }
		public string Memo { get; set; }
		public int FolderId { get; set; }
		public string FolderKey { get; set; }
		public string FolderStructurePath { get; set; }
		public int GroupId { get; set; }
		public string GroupImportDateTime { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public long Duration { get; set; }
		public int StatisticsGroupId { get; set; }
		public int TimelineId { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		public string Interval { get; set; }
		public bool Compact { get; set; }
	}
}
