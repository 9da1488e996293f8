/*
 * One row of the Activity table. The SQLite DbActivityQuery fills the same type, putting a report
 * id in TimelineId and Title in DisplayName; GroupId and GroupListId are null for activities
 * without them.
 */
using System;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbActivity
    {
        public int ActivityId { get; set; }
        public int TimelineId { get; set; }
        public DateTime StartLocalTime { get; set; }
        public DateTime StartUtcTime { get; set; }
        public DateTime EndLocalTime { get; set; }
        public DateTime EndUtcTime { get; set; }
        public string DisplayName { get; set; }
        public string TextData { get; set; }
        public int? GroupId { get; set; }
        public int? GroupListId { get; set; }
        public int UpdatedTimestamp { get; set; }
    }
}
