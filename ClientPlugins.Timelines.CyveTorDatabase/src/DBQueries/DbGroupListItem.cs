/*
 * Links one group into a group list, with its position given by DisplayOrder.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroupListItem
    {
        public int GroupListItemId { get; set; }
        public int GroupListId { get; set; }
        public int GroupId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
