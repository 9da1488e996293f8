/*
 * Builds and runs a read of the Activity table. Each With method returns a copy with one setting
 * changed, so a query can be extended without touching the one it came from. Enumerate appends one
 * condition per setting that is not null, passing DbHelper.AddParam whether a condition already
 * precedes it. It binds every value as a named parameter, optionally adds the ordering, and maps
 * each row into a DbActivity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbActivityQuery
    {
        /// <summary>
        /// Null leaves timelines unfiltered; the other nullable settings likewise add no condition
        /// when null.
        /// </summary>
        public int[] TimelineIds { get; private set; }
        public int? FromDate { get; private set; }
        public int? ToDate { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }
        public bool OrderByEndLocalDateDescending { get; private set; }

        public DbActivityQuery() { }

        /// <summary>
        /// The id array is cloned so the copy does not share it with its source.
        /// </summary>
        public DbActivityQuery(DbActivityQuery copyFrom)
        {
            TimelineIds = copyFrom.TimelineIds == null ? null : copyFrom.TimelineIds.ToArray();
            FromDate = copyFrom.FromDate;
            ToDate = copyFrom.ToDate;
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
            OrderByEndLocalDateDescending = copyFrom.OrderByEndLocalDateDescending;
        }

        /// <summary>
        /// Stores the array as passed; it is cloned only when a later With copies this query.
        /// </summary>
        public DbActivityQuery WithTimelineIds(params int[] timelineIds)
        {
            return new DbActivityQuery(this) { TimelineIds = timelineIds };
        }

        public DbActivityQuery WithFromDate(int? fromDate)
        {
            return new DbActivityQuery(this) { FromDate = fromDate };
        }

        public DbActivityQuery WithToDate(int? toDate)
        {
            return new DbActivityQuery(this) { ToDate = toDate };
        }

        public DbActivityQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbActivityQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public DbActivityQuery WithOrderByEndLocalDateDescending(bool orderByEndLocalDateDescending)
        {
            return new DbActivityQuery(this) { OrderByEndLocalDateDescending = orderByEndLocalDateDescending };
        }

        /// <summary>The activities of the timelines that end on or after the first date and start on or before the last.</summary>
        public IEnumerable<DbActivity> Enumerate(IDbConnection connection)
        {
            // Tells AddParam whether a condition has already been added to the statement.
            var hadAny = false;
            var sql = "select ActivityId, TimelineId, StartLocalTime, StartUtcTime, EndLocalTime, EndUtcTime, DisplayName, TextData, GroupId, GroupListId, UpdatedTimestamp from Activity";
            var parms = new List<KeyValuePair<string, object>>();

            if (TimelineIds != null)
            {
                // One named parameter per id. Example: ids 4 and 9 give " TimelineId in
                // (@TimelineId0,@TimelineId1)" with @TimelineId0 = 4 and @TimelineId1 = 9.
                sql += DbHelper.AddParam(hadAny, " TimelineId in (" + string.Join(",", TimelineIds.Select((id, i) => "@TimelineId" + i)) + ")");
                parms.AddRange(TimelineIds.Select((id, i) => new KeyValuePair<string, object>("@TimelineId" + i, id)));
                hadAny = true;
            }

            if (FromDate != null)
            {
                // From is checked against the end date and To against the start date, so
                // activities that overlap the range match. Example: From 10 and To 20 keep an
                // activity from 5 to 12 but not one from 3 to 9.
                sql += DbHelper.AddParam(hadAny, " EndLocalDate >= @FromDate");
                parms.Add(new KeyValuePair<string, object>("@FromDate", FromDate));
                hadAny = true;
            }

            if (ToDate != null)
            {
                sql += DbHelper.AddParam(hadAny, " StartLocalDate <= @ToDate");
                parms.Add(new KeyValuePair<string, object>("@ToDate", ToDate));
                hadAny = true;
            }

            if (UpdatedAfterTimestamp != null)
            {
                // Strictly greater, so rows stamped with the given value itself are left out.
                sql += DbHelper.AddParam(hadAny, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                parms.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                hadAny = true;
            }

            if (OrderByEndLocalDateDescending)
            {
                // Within one end date, later end times come first.
                sql += " order by EndLocalDate desc, EndLocalTime desc";
            }

            // Column names read here must match the select list above; GroupId and GroupListId are
            // read as nullable.
            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbActivity
                {
                    ActivityId = x.Get<int>("ActivityId"),
                    TimelineId = x.Get<int>("TimelineId"),
                    StartLocalTime = x.Get<DateTime>("StartLocalTime"),
                    StartUtcTime = x.Get<DateTime>("StartUtcTime"),
                    EndLocalTime = x.Get<DateTime>("EndLocalTime"),
                    EndUtcTime = x.Get<DateTime>("EndUtcTime"),
                    DisplayName = x.Get<string>("DisplayName"),
                    TextData = x.Get<string>("TextData"),
                    GroupId = x.Get<int?>("GroupId"),
                    GroupListId = x.Get<int?>("GroupListId"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                });
        }
    }
}
