/*
 * Lists the items of group lists, optionally limited to chosen list ids, and maps each row to a
 * DbGroupListItem. WithGroupListIds returns a filtered copy and leaves the original unchanged.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroupListItemsQuery
    {
        public int[] GroupListIds { get; private set; }

        public DbGroupListItemsQuery() { }

        public DbGroupListItemsQuery(DbGroupListItemsQuery copyFrom)
        {
            GroupListIds = copyFrom.GroupListIds == null ? null : copyFrom.GroupListIds.ToArray();
        }

        public DbGroupListItemsQuery WithGroupListIds(params int[] groupListIds)
        {
            return new DbGroupListItemsQuery(this) { GroupListIds = groupListIds };
        }

        public IEnumerable<DbGroupListItem> Enumerate(IDbConnection connection)
        {
            var hadAny = false;
            var sql = "select GroupListItemId, GroupListId, GroupId, DisplayOrder from GroupListItem";
            var parms = new List<KeyValuePair<string, object>>();

            // Null lists the items of every group list; list ids are written into the SQL text, so
            // 4 and 9 give ' where GroupListId in (4,9)'.
            if (GroupListIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " GroupListId in (" + string.Join(",", GroupListIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }

            // The order by must come after any where clause, so it is appended last; rows arrive
            // grouped by list and sorted by position within each list.
            sql += " order by GroupListId, DisplayOrder";

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbGroupListItem
                {
                    GroupListItemId = x.Get<int>("GroupListItemId"),
                    GroupListId = x.Get<int>("GroupListId"), 
                    GroupId = x.Get<int>("GroupId"), 
                    DisplayOrder = x.Get<int>("DisplayOrder"), 
                });
        }
    }
}
