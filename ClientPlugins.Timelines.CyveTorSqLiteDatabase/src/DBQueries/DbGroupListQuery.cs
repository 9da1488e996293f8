/*
 * Loads group lists from Ar_GroupList as ReportGroupList objects, each carrying the ordered ids of
 * its groups. Filters are set through With methods that return modified copies, and Enumerate
 * builds one SQL statement from them. Enumerate first runs DbGroupListItemsQuery for the same list
 * ids and keeps the result in a dictionary. It then maps each list row and attaches that list's
 * group ids from the dictionary. A GroupListIds filter is required, and report ids and an update
 * timestamp narrow the result further.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;
using Shared.Storage;
using Shared.Storage.Reporting;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbGroupListQuery
    {
        public int[]? GroupListIds { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }
        public int[]? ReportIds { get; private set; }

        public DbGroupListQuery()
        {
        }

        /// <summary>
        /// The arrays are copied so a derived query never shares them with its source.
        /// </summary>
        public DbGroupListQuery(DbGroupListQuery copyFrom)
        {
            ReportIds = copyFrom.ReportIds == null ? null : copyFrom.ReportIds.ToArray();
            GroupListIds = copyFrom.GroupListIds == null ? null : copyFrom.GroupListIds.ToArray();
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
        }

        /// <summary>
        /// Each With method returns a new query with one filter replaced and leaves this one
        /// unchanged.
        /// </summary>
        public DbGroupListQuery WithReportIds(params int[] reportIds)
        {
            return new DbGroupListQuery(this) { ReportIds = reportIds };
        }

        public DbGroupListQuery WithGroupListIds(params int[] groupListIds)
        {
            return new DbGroupListQuery(this) { GroupListIds = groupListIds };
        }

        public DbGroupListQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbGroupListQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public IEnumerable<ReportGroupList> Enumerate(IDbConnection connection)
        {
            // This stays null only on the path that throws, so the lookup in the mapping below
            // always has a dictionary.
            Dictionary<int, int[]> groupIdsByGroupListId = null;

            var paramAlreadyAdded = false;

            var sql = "select GroupListId, ReportGroupType, KeyHash, [Key], Name, Color, IsBillable, CommonId, SourceId, CurrentChangeSequence,CurrentChangeRandomValue, Other from Ar_GroupList";
            var paramList = new List<KeyValuePair<string, object>>();

            if (GroupListIds != null)
            {
                sql += DbHelper.AddParam(paramAlreadyAdded, " GroupListId in (" + string.Join(",", GroupListIds.Select(id => id.ToString()).ToArray()) + ")");

                // The item query runs to completion here, before the list query is opened, and its
                // rows are grouped by list with each list's group ids sorted by DisplayOrder. For
                // example, items (list 4, group 9, order 2) and (list 4, group 6, order 1) give 4
                // → [6, 9].
                var listItemQuery = new DbGroupListItemsQuery().WithGroupListIds(GroupListIds);

                // ToDictionary is important here!!!
                groupIdsByGroupListId = listItemQuery.Enumerate(connection)
                    .GroupBy(x => x.GroupListId)
                    .ToDictionary(x => x.Key, x => x.OrderBy(y => y.DisplayOrder).Select(y => y.GroupId).ToArray());

                paramAlreadyAdded = true;
            }
            else
            {
                // This is thrown when Enumerate is called, not when the result is iterated,
                // because the method itself does not yield.
                throw new Exception("GroupListIds must be defined.");
            }

            if (ReportIds != null)
            {
                // The report condition is joined with " and " because the list id condition always
                // comes first.
                sql += DbHelper.AddParam(paramAlreadyAdded, " ReportId in (" + string.Join(",", ReportIds.Select(id => id.ToString()).ToArray()) + ")");
                paramAlreadyAdded = true;
            }

            if (UpdatedAfterTimestamp.HasValue)
            {
                // This is the only value sent as a parameter. The comparison is strict, so a row
                // updated exactly at the timestamp is left out.
                sql += DbHelper.AddParam(paramAlreadyAdded, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                paramList.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                paramAlreadyAdded = true;
            }

            // Lists with no items get an empty GroupIds array. Other is JSON text parsed into an
            // ExpandoObject, and a null column stays null.
            return connection.Enumerate(sql, paramList.ToArray())
                  .Select(x => new ReportGroupList()
                  {
                      GroupListId = x.Get<int>("GroupListId"),
                      ReportGroupType = x.Get<byte>("ReportGroupType"),
                      KeyHash = x.Get<string>("KeyHash"),
                      Key = x.Get<string?>("Key"),
                      Name = x.Get<string?>("Name"),
                      Color = x.Get<string?>("Color"),
                      IsBillable = x.Get<bool?>("IsBillable"),
                      CommonId = x.Get<int?>("CommonId"),
                      SourceId = x.Get<string>("SourceId"),
                      GroupIds = groupIdsByGroupListId.TryGetValue(x.Get<int>("GroupListId"), out var groupIds) ? groupIds : new int[0],
                      CurrentChangeId = new RandomSequence(x.Get<int>("CurrentChangeSequence"), x.Get<int>("CurrentChangeRandomValue")),
                      Other = x.Get<string?>("Other") == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(x.Get<string?>("Other"))
                  });
        }
    }
}
