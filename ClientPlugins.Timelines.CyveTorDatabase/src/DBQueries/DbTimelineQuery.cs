/*
 * Reads every row of the Timeline table, with no filter or sort, and maps each row to a
 * DbTimeline.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbTimelineQuery
    {
        public DbTimelineQuery() { }

        /// <summary>
        /// Unlike the other query classes, this one has no With methods or filters, so the SQL is
        /// fixed and Enumerate is called with no parameters. No order by is added, so sorting by
        /// DisplayOrder, if wanted, is up to the caller.
        /// </summary>
        public IEnumerable<DbTimeline> Enumerate(IDbConnection connection)
        {
            var sql =
                "select TimelineId, " +
                "       TypeName, " +
                "       DisplayName, " +
                "       DisplayOrder, " +
                "       GenericTypeName, " +
                "       SourceTypeName, " +
                "       SourceAddress, " +
                "       UpdateInterval, " +
                "       TextData, " +
                "       UpdatedTimestamp " +
                "from Timeline";

            return connection.Enumerate(sql)
                .Select(x => new DbTimeline
                {
                    TimelineId = x.Get<int>("TimelineId"),
                    TypeName = x.Get<string>("TypeName"),
                    DisplayName = x.Get<string>("DisplayName"),
                    DisplayOrder = x.Get<int>("DisplayOrder"),
                    GenericTypeName = x.Get<string>("GenericTypeName"),
                    SourceTypeName = x.Get<string>("SourceTypeName"),
                    SourceAddress = x.Get<string>("SourceAddress"),
                    UpdateInterval = x.Get<int>("UpdateInterval"),
                    TextData = x.Get<string>("TextData"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                });
        }
    }
}
