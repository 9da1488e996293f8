/*
 * Holds one Ar_GroupListItem row, placing a group in a group list at a given display position,
 * along with its report id.
 */
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbGroupListItem
    {
        public int ReportId { get; set; }
        public int GroupListId { get; set; }
        public int GroupId { get; set; }
        public int DisplayOrder { get; set; }

        public DbGroupListItem()
        {
        }
    }
}
