/*
 * Holds one [Group] row as DbGroupQuery maps it; FolderId is the only nullable value, and the two
 * Icon properties carry the icon columns as byte arrays.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroup
    {
        public int GroupId { get; set; }
        public int TimelineId { get; set; }
        public string DisplayName { get; set; }
        public int Color { get; set; }
        public byte[] Icon16 { get; set; }
        public byte[] Icon32 { get; set; }
        public int? FolderId { get; set; }
        public string TextData { get; set; }
        public string Key { get; set; }
        public bool DeleteWhenNotUsed { get; set; }
        public int UpdatedTimestamp { get; set; }
        public bool SkipColor { get; set; }
    }
}
