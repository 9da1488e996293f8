/*
 * Loads groups from Ar_Group as ReportGroup objects, filtered by any mix of group ids, report ids
 * and an update timestamp. Callers chain the With methods, each returning a modified copy, then
 * call Enumerate, which builds one SQL statement and maps each returned row. Unlike the group list
 * query, no filter is required: with none set, every row of the table is read.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;
using Shared.Storage;
using Shared.Storage.Reporting;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbGroupQuery
    {
        public int[]? GroupIds { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }
        public int[]? ReportIds { get; private set; }

        public DbGroupQuery()
        {
        }

        /// <summary>
        /// The id arrays are copied so the new query holds its own, while the timestamp is a value
        /// and is copied directly.
        /// </summary>
        public DbGroupQuery(DbGroupQuery copyFrom)
        {
            ReportIds = copyFrom.ReportIds == null ? null : copyFrom.ReportIds.ToArray();
            GroupIds = copyFrom.GroupIds == null ? null : copyFrom.GroupIds.ToArray();
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
        }

        /// <summary>
        /// Returns a copy with only the report filter replaced; the passed array is stored as
        /// given.
        /// </summary>
        public DbGroupQuery WithReportIds(params int[] reportIds)
        {
            return new DbGroupQuery(this) { ReportIds = reportIds };
        }

        public DbGroupQuery WithGroupIds(params int[] groupIds)
        {
            return new DbGroupQuery(this) { GroupIds = groupIds };
        }

        public DbGroupQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbGroupQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public IEnumerable<ReportGroup> Enumerate(IDbConnection connection)
        {
            // Tracks whether a where clause has been started, so the first condition added gets "
            // where " and each later one gets " and ".
            var paramAlreadyAdded = false;

            var sql = "select GroupId, ReportGroupType, KeyHash, [Key], Name, Color, SkipColor, Icon16, Icon32, FolderId, GroupType, IsBillable, CommonId, SourceId, CurrentChangeSequence, CurrentChangeRandomValue, Other from Ar_Group ";
            var paramList = new List<KeyValuePair<string, object>>();

            if (GroupIds != null)
            {
                sql += DbHelper.AddParam(paramAlreadyAdded, " GroupId in (" + string.Join(",", GroupIds.Select(id => id.ToString()).ToArray()) + ")");
                paramAlreadyAdded = true;
            }

            if (ReportIds != null)
            {
                // For example, GroupIds {1,2} and ReportIds {5} give " where  GroupId in (1,2) and
                // ReportId in (5)". With only ReportIds set, the report condition opens the where
                // clause.
                sql += DbHelper.AddParam(paramAlreadyAdded, " ReportId in (" + string.Join(",", ReportIds.Select(id => id.ToString()).ToArray()) + ")");
                paramAlreadyAdded = true;
            }

            if (UpdatedAfterTimestamp.HasValue)
            {
                // The timestamp is passed as a parameter rather than as text, and the strict
                // comparison excludes rows whose UpdatedTimestamp equals the value.
                sql += DbHelper.AddParam(paramAlreadyAdded, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                paramList.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                paramAlreadyAdded = true;
            }

            // Icons come back as byte arrays or null. Other is parsed from JSON into an
            // ExpandoObject only when the column is not null.
            return connection.Enumerate(sql, paramList.ToArray())
                  .Select(x => new ReportGroup
                  {
                      GroupId = x.Get<int>("GroupId"),
                      ReportGroupType = x.Get<byte>("ReportGroupType"),
                      KeyHash = x.Get<string>("KeyHash"),
                      Key = x.Get<string?>("Key"),
                      Name = x.Get<string?>("Name"),
                      Color = x.Get<string?>("Color"),
                      SkipColor = x.Get<bool>("SkipColor"),
                      Icon16 = x.Get<byte[]?>("Icon16"),
                      Icon32 = x.Get<byte[]?>("Icon32"),
                      FolderId = x.Get<int?>("FolderId"),
                      GroupType = x.Get<string?>("GroupType"),
                      IsBillable = x.Get<bool?>("IsBillable"),
                      CommonId = x.Get<int?>("CommonId"),
                      SourceId = x.Get<string>("SourceId"),
                      CurrentChangeId = new RandomSequence(x.Get<int>("CurrentChangeSequence"), x.Get<int>("CurrentChangeRandomValue")),
                      Other = x.Get<string?>("Other") == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(x.Get<string?>("Other"))
                  });
        }
    }
}
