/*
 * Builds and runs a read of Ar_Activity in the same way as the SQL Server Compact DbActivityQuery.
 * Each With returns a modified copy. Enumerate appends one condition per set filter through
 * DbHelper.AddParam, binds values by name, optionally orders by end date, and maps each row into
 * the shared DbActivity type. It filters by report id and has no updated-after filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClientPlugins.Timelines.CyveTorDatabase.DBQueries;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    /// <summary>Finds activities in Ar_Activity; an activity's report id is given as its timeline id.</summary>
    public class DbActivityQuery
    {
        /// <summary>
        /// Null leaves reports unfiltered.
        /// </summary>
        public int[]? ReportIds { get; private set; }
        public int? FromDate { get; private set; }
        public int? ToDate { get; private set; }
        public bool OrderByEndLocalDateDescending { get; private set; }

        public DbActivityQuery()
        {
        }

        /// <summary>
        /// Clones the id array so the copy does not share it with its source.
        /// </summary>
        public DbActivityQuery(DbActivityQuery copyFrom)
        {
            ReportIds = copyFrom.ReportIds == null ? null : copyFrom.ReportIds.ToArray();
            FromDate = copyFrom.FromDate;
            ToDate = copyFrom.ToDate;
            OrderByEndLocalDateDescending = copyFrom.OrderByEndLocalDateDescending;
        }

        public DbActivityQuery WithReportIds(params int[] reportIds)
        {
            return new DbActivityQuery(this) { ReportIds = reportIds };
        }

        public DbActivityQuery WithFromDate(int? fromDate)
        {
            return new DbActivityQuery(this) { FromDate = fromDate };
        }

        public DbActivityQuery WithToDate(int? toDate)
        {
            return new DbActivityQuery(this) { ToDate = toDate };
        }

        public DbActivityQuery WithOrderByEndLocalDateDescending(bool orderByEndLocalDateDescending)
        {
            return new DbActivityQuery(this) { OrderByEndLocalDateDescending = orderByEndLocalDateDescending };
        }

        public IEnumerable<DbActivity> Enumerate(IDbConnection connection)
        {
            // Tells AddParam whether a condition already precedes the one being added.
            var paramAlreadyAdded = false;

            var sql = "select ActivityId, ReportId, StartLocalTime, StartUtcTime, EndLocalTime, EndUtcTime, Title, TextData, GroupId, GroupListId, UpdatedTimestamp from Ar_Activity";
            var paramList = new List<KeyValuePair<string, object>>();

            if (ReportIds != null)
            {
                // One parameter per report id. Example: ids 2 and 5 give " ReportId in
                // (@ReportId0,@ReportId1)" bound to 2 and 5.
                sql += DbHelper.AddParam(paramAlreadyAdded, " ReportId in (" + string.Join(",", ReportIds.Select((id, i) => "@ReportId" + i)) + ")");
                paramList.AddRange(ReportIds.Select((id, i) => new KeyValuePair<string, object>("@ReportId" + i, id)));
                paramAlreadyAdded = true;
            }

            if (FromDate.HasValue)
            {
                // Overlap test: an activity matches when it ends on or after FromDate and, below,
                // starts on or before ToDate.
                sql += DbHelper.AddParam(paramAlreadyAdded, " EndLocalDate >= @FromDate");
                paramList.Add(new KeyValuePair<string, object>("@FromDate", FromDate));
                paramAlreadyAdded = true;
            }

            if (ToDate.HasValue)
            {
                sql += DbHelper.AddParam(paramAlreadyAdded, " StartLocalDate <= @ToDate");
                paramList.Add(new KeyValuePair<string, object>("@ToDate", ToDate));
                paramAlreadyAdded = true;
            }

            if (OrderByEndLocalDateDescending)
            {
                // Later end dates come first, and within one end date, later end times.
                sql += " order by EndLocalDate desc, EndLocalTime desc";
            }

            // ReportId goes into TimelineId and Title into DisplayName; the reader groups rows and
            // looks up timelines by that TimelineId. Title and TextData may be null.
            return connection.Enumerate(sql, paramList.ToArray())
                  .Select(x => new DbActivity
                  {
                      ActivityId = x.Get<int>("ActivityId"),
                      TimelineId = x.Get<int>("ReportId"),
                      StartLocalTime = x.Get<DateTime>("StartLocalTime"),
                      StartUtcTime = x.Get<DateTime>("StartUtcTime"),
                      EndLocalTime = x.Get<DateTime>("EndLocalTime"),
                      EndUtcTime = x.Get<DateTime>("EndUtcTime"),
                      DisplayName = x.Get<string?>("Title"),
                      TextData = x.Get<string?>("TextData"),
                      GroupId = x.Get<int?>("GroupId"),
                      GroupListId = x.Get<int?>("GroupListId"),
                      UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                  });
        }
    }
}
