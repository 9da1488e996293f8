/*
 * Reads rows of the DeletedEntity table through a filter object that never changes once built.
 * Each With method returns a fresh copy with one filter changed. Enumerate turns the filters that
 * are set into a where clause joined by and, then maps each row to a DbDeletedEntity. A null
 * filter adds no condition, so a new query lists every row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbDeletedEntityQuery
    {
        /// <summary>
        /// Null means no timeline filter; set values are written into the SQL as literal numbers.
        /// </summary>
        public int[] TimelineIds { get; private set; }
        public int? DeletedAfterTimestamp { get; private set; }

        public DbDeletedEntityQuery() { }

        /// <summary>
        /// Arrays are duplicated, so the copy and its source never share a filter array.
        /// </summary>
        public DbDeletedEntityQuery(DbDeletedEntityQuery copyFrom)
        {
            TimelineIds = copyFrom.TimelineIds == null ? null : copyFrom.TimelineIds.ToArray();
            DeletedAfterTimestamp = copyFrom.DeletedAfterTimestamp;
        }

        public DbDeletedEntityQuery WithTimelineIds(params int[] timelineIds)
        {
            return new DbDeletedEntityQuery(this) {TimelineIds = timelineIds};
        }

        public DbDeletedEntityQuery WithDeletedAfterTimestamp(int? deletedAfterTimestamp)
        {
            return new DbDeletedEntityQuery(this) {DeletedAfterTimestamp = deletedAfterTimestamp};
        }

        public IEnumerable<DbDeletedEntity> Enumerate(IDbConnection connection)
        {
            var hadAny = false;
            var sql = "select DeletedEntityId, TimelineId, EntityType, EntityId, [Key], DeletedTimestamp from DeletedEntity";
            var parms = new List<KeyValuePair<string, object>>();

            if (TimelineIds != null)
            {
                sql += DbHelper.AddParam(hadAny, "TimelineId in (" + string.Join(",", TimelineIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }

            // With timelines 3 and 5 and a timestamp of 100, the text becomes '... from
            // DeletedEntity where TimelineId in (3,5) and DeletedTimestamp >
            // @DeletedAfterTimestamp', with 100 bound to that parameter; the comparison is strict,
            // so a row deleted at 100 is left out.
            if (DeletedAfterTimestamp != null)
            {
                sql += DbHelper.AddParam(hadAny, "DeletedTimestamp > @DeletedAfterTimestamp");
                parms.Add(new KeyValuePair<string, object>("@DeletedAfterTimestamp", DeletedAfterTimestamp));
                hadAny = true;
            }

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbDeletedEntity
                {
                    DeletedEntityId = x.Get<int>("DeletedEntityId"), 
                    TimelineId = x.Get<int>("TimelineId"), 
                    EntityType = x.Get<int>("EntityType"),
                    EntityId = x.Get<int>("EntityId"),
                    Key = x.Get<string>("Key"),
                    DeletedTimestamp = x.Get<int>("DeletedTimestamp"),
                });
        }
    }
}
