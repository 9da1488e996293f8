/*
 * One GroupList row as DbGroupListQuery reads it; Color is nullable here, unlike the int Color on
 * DbGroup and DbFolder.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroupList
    {
        public int GroupListId { get; set; }
        public int TimelineId { get; set; }
        public string Key { get; set; }
        public bool DeleteWhenNotUsed { get; set; }
        public int UpdatedTimestamp { get; set; }
        public int? Color { get; set; }
    }
}
