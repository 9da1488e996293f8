/*
 * Reads Ar_GroupListItem rows into DbGroupListItem objects, optionally limited to given group list
 * ids and sorted by list, then display order. DbGroupListQuery uses it this way to collect the
 * group ids for each list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbGroupListItemsQuery
    {
        public int[]? GroupListIds { get; private set; }
        public DbGroupListItemsQuery()
        {
        }

        public DbGroupListItemsQuery(DbGroupListItemsQuery copyFrom)
        {
            // The array is copied so the new query does not share it with its source, and a null
            // filter stays null.
            GroupListIds = copyFrom.GroupListIds == null ? null : copyFrom.GroupListIds.ToArray();
        }

        public DbGroupListItemsQuery WithGroupListIds(params int[] groupListIds)
        {
            // Returns a new query and leaves this one unchanged; the passed array is stored as
            // given.
            return new DbGroupListItemsQuery(this) { GroupListIds = groupListIds };
        }

        public IEnumerable<DbGroupListItem> Enumerate(IDbConnection connection)
        {
            var paramAlreadyAdded = false;

            var sql = "SELECT[ReportId] ,[GroupListId] ,[GroupId] ,[DisplayOrder] FROM[Ar_GroupListItem]";
            var paramList = new List<KeyValuePair<string, object>>();

            if (GroupListIds != null)
            {
                // The ids are ints written straight into the SQL, so no parameters are needed. For
                // example, ids {3,7} give " where  GroupListId in (3,7)". With no filter set,
                // every row is read.
                sql += DbHelper.AddParam(paramAlreadyAdded, " GroupListId in (" + string.Join(",", GroupListIds.Select(id => id.ToString()).ToArray()) + ")");
                paramAlreadyAdded = true;
            }

            // Sorting by list, then DisplayOrder, keeps each list's items together and in display
            // order.
            sql += " order by GroupListId, DisplayOrder";

            return connection.Enumerate(sql, paramList.ToArray())
                  .Select(x => new DbGroupListItem()
                  {
                      ReportId = x.Get<int>("ReportId"),
                      GroupListId = x.Get<int>("GroupListId"),
                      GroupId = x.Get<int>("GroupId"),
                      DisplayOrder = x.Get<int>("DisplayOrder")
                  });
        }
    }
}
