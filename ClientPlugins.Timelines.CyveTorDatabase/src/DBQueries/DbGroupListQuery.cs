/*
 * Lists GroupList rows, filtered by any mix of list ids, timeline ids and a minimum update time,
 * and maps each row to a DbGroupList. Each With method copies the query and changes one filter, so
 * the source query is never altered. Enumerate builds the where clause one filter at a time
 * through DbHelper.AddParam and binds only the timestamp as a parameter.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbGroupListQuery
    {
        public int[] GroupListIds { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }
        public int[] TimelineIds { get; private set; }

        public DbGroupListQuery() { }

        /// <summary>
        /// Id arrays are copied with ToArray, so the new query owns its own arrays.
        /// </summary>
        public DbGroupListQuery(DbGroupListQuery copyFrom)
        {
            TimelineIds = copyFrom.TimelineIds == null ? null : copyFrom.TimelineIds.ToArray();
            GroupListIds = copyFrom.GroupListIds == null ? null : copyFrom.GroupListIds.ToArray();
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
        }

        public DbGroupListQuery WithTimelineIds(params int[] timelineIds)
        {
            return new DbGroupListQuery(this) { TimelineIds = timelineIds };
        }
        
        public DbGroupListQuery WithGroupListIds(params int[] groupListIds)
        {
            return new DbGroupListQuery(this) { GroupListIds = groupListIds };
        }
        
        public DbGroupListQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbGroupListQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public IEnumerable<DbGroupList> Enumerate(IDbConnection connection)
        {
            var hadAny = false;
            // The table is aliased gl in the select list while the filters below name columns
            // without the alias, which works because only one table is read.
            var sql =
                "select gl.GroupListId, " +
                "       gl.TimelineId, " +
                "       gl.[Key], " +
                "       gl.DeleteWhenNotUsed, " +
                "       gl.UpdatedTimestamp, " +
                "       gl.Color " +
                "from GroupList gl";
            var parms = new List<KeyValuePair<string, object>>();

            // Conditions are joined in this fixed order; for ids 2 and 7 plus timeline 1, the text
            // ends ' where GroupListId in (2,7) and TimelineId in (1)'.
            if (GroupListIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " GroupListId in (" + string.Join(",", GroupListIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }
            
            if (TimelineIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " TimelineId in (" + string.Join(",", TimelineIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }

            // The comparison is strictly greater: with a value of 500, a list updated at 500 is
            // excluded.
            if (UpdatedAfterTimestamp != null)
            {
                sql += DbHelper.AddParam(hadAny, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                parms.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                hadAny = true;
            }

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbGroupList
                {
                    GroupListId = x.Get<int>("GroupListId"),
                    TimelineId = x.Get<int>("TimelineId"),
                    Key = x.Get<string>("Key"),
                    DeleteWhenNotUsed = x.Get<bool>("DeleteWhenNotUsed"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                    Color = x.Get<int?>("Color"),
                });
        }
    }
}
