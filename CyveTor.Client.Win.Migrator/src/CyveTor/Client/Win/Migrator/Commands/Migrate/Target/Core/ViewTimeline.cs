/*
 * Carries one timeline record as settable properties: id and key, schema names, display name and
 * order, source type and address, update interval, a string timestamp, a UTC update time and an
 * open Properties dictionary of object values.
 */
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class ViewTimeline
    {
        public int TimelineId { get; set; }
        public string TimelineKey { get; set; }
        public string SchemaName { get; set; }
        public string BaseSchemaName { get; set; }
        public string DisplayName { get; set; }
        public int DisplayOrder { get; set; }
        public string SourceType { get; set; }
        public string SourceAddress { get; set; }
        public int UpdateInterval { get; set; }
        public string Timestamp { get; set; }
        public DateTime UpdatedUtcTime { get; set; }
        public Dictionary<string, object> Properties { get; set; }
    }
}
