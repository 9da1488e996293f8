/*
 * Carries one Folder row as DbFolderQuery maps it, with the folder's timeline, name, colour, key
 * and update time.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbFolder
    {
        public int FolderId { get; set; }
        public int TimelineId { get; set; }
        public string DisplayName { get; set; }
        public int Color { get; set; }
        public string Key { get; set; }
        public int UpdatedTimestamp { get; set; }
    }
}
