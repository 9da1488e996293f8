/*
 * Holds one timeline row as read by DbTimelineQuery: its report id, keys, name, schema details,
 * owner, environment and extra data kept as unparsed text.
 */
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbTimeline
    {
        public int ReportId { get; set; }
        public string? TimelineKey { get; set; }
        public string? PublishKey { get; set; }
        public string? Name { get; set; }
        public string? SchemaName { get; set; }
        public string? SchemaVersion { get; set; }
        public string? BaseSchemaName { get; set; }
        public string? BaseSchemaVersion { get; set; }
        public int OwnerId { get; set; }
        public string? EnvironmentId { get; set; }
        public string? Other { get; set; }

        public DbTimeline()
        {
        }
    }
}
