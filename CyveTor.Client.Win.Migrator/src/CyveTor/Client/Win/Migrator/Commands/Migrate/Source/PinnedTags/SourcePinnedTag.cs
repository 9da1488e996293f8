/*
 * One pinned tag set from the source: tags, notes, billable flag and pin position.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
	public class SourcePinnedTag
	{
		public string[] Tags { get; set; }
		public string Notes { get; set; }
		public bool IsBillable { get; set; }
		public int PinIndex { get; set; }
	}
}
