/*
 * Reads all timelines by joining Ar_Timeline with Document on the report id. Each row is returned
 * as a DbTimeline, with its Other column kept as raw text rather than parsed JSON.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbTimelineQuery
    {
        public DbTimelineQuery()
        {
        }

        public IEnumerable<DbTimeline> Enumerate(IDbConnection connection)
        {
            // The inner join drops any timeline whose ReportId has no matching Document row. There
            // is no where or order by clause, so all joined rows come back in whatever order the
            // database returns them.
            var sql = "SELECT [ReportId] ,[TimelineKey] ,[PublishKey] ,[Name] ,[SchemaName] ,[SchemaVersion] ,[BaseSchemaName] ,[BaseSchemaVersion] ,[OwnerId] ,[EnvironmentId] ,[Other] From[Ar_Timeline] t join[Document] d on d.Id = t.ReportId";

            return connection.Enumerate(sql)
                .Select(x => new DbTimeline
                {
                    ReportId = x.Get<int>("ReportId"),
                    TimelineKey = x.Get<string?>("TimelineKey"),
                    PublishKey = x.Get<string?>("PublishKey"),
                    Name = x.Get<string?>("Name"),
                    SchemaName = x.Get<string?>("SchemaName"),
                    SchemaVersion = x.Get<string?>("SchemaVersion"),
                    BaseSchemaName = x.Get<string?>("BaseSchemaName"),
                    BaseSchemaVersion = x.Get<string?>("BaseSchemaVersion"),
                    OwnerId = x.Get<int>("OwnerId"),
                    EnvironmentId = x.Get<string?>("EnvironmentId"),
                    Other = x.Get<string?>("Other"),
                });
        }
    }
}
