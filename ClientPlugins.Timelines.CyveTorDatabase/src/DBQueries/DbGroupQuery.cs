/*
 * Lists rows of the [Group] table, optionally narrowed by group ids, timeline ids and an update
 * time, and maps each to a DbGroup. Queries are built by chaining With methods, each returning a
 * new object with one filter set. Enumerate then turns the filters that are set into a where
 * clause joined by and, through DbHelper.AddParam, binding only the timestamp as a parameter.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroupQuery
    {
        public int[] GroupIds { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }
        public int[] TimelineIds { get; private set; }

        public DbGroupQuery() { }

        /// <summary>
        /// Copies every filter, duplicating the id arrays so the copy does not share them with its
        /// source.
        /// </summary>
        public DbGroupQuery(DbGroupQuery copyFrom)
        {
            TimelineIds = copyFrom.TimelineIds == null ? null : copyFrom.TimelineIds.ToArray();
            GroupIds = copyFrom.GroupIds == null ? null : copyFrom.GroupIds.ToArray();
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
        }

        /// <summary>
        /// Stores the given array as is; null turns the timeline filter off.
        /// </summary>
        public DbGroupQuery WithTimelineIds(params int[] timelineIds)
        {
            return new DbGroupQuery(this) { TimelineIds = timelineIds };
        }
        
        public DbGroupQuery WithGroupIds(params int[] groupIds)
        {
            return new DbGroupQuery(this) { GroupIds = groupIds };
        }
        
        public DbGroupQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbGroupQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public IEnumerable<DbGroup> Enumerate(IDbConnection connection)
        {
            var hadAny = false;
            // Group is a reserved word in SQL, hence the brackets around the table name, as around
            // the Key column.
            var sql = "select GroupId, TimelineId, DisplayName, Color, Icon16, Icon32, FolderId, TextData, [Key], DeleteWhenNotUsed, UpdatedTimestamp, SkipColor from [Group]";
            var parms = new List<KeyValuePair<string, object>>();

            // Group ids, timeline ids and timestamp are appended in that order; groups 10 and 11
            // updated after 300 give ' where GroupId in (10,11) and UpdatedTimestamp >
            // @UpdatedAfterTimestamp', with 300 bound to the parameter.
            if (GroupIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " GroupId in (" + string.Join(",", GroupIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }
            
            if (TimelineIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " TimelineId in (" + string.Join(",", TimelineIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }

            if (UpdatedAfterTimestamp != null)
            {
                sql += DbHelper.AddParam(hadAny, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                parms.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                hadAny = true;
            }

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbGroup
                {
                    GroupId = x.Get<int>("GroupId"),
                    TimelineId = x.Get<int>("TimelineId"),
                    DisplayName = x.Get<string>("DisplayName"),
                    Color = x.Get<int>("Color"),
                    Icon16 = x.Get<byte[]>("Icon16"),
                    Icon32 = x.Get<byte[]>("Icon32"),
                    FolderId = x.Get<int?>("FolderId"),
                    TextData = x.Get<string>("TextData"),
                    Key = x.Get<string>("Key"),
                    DeleteWhenNotUsed = x.Get<bool>("DeleteWhenNotUsed"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                    SkipColor = x.Get<bool>("SkipColor"),
                });
        }
    }
}
