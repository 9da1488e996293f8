/*
 * Holds one Timeline row as DbTimelineQuery reads it: type names, display name and order, source
 * type and address, update interval, text data and update timestamp.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbTimeline
    {
        public int TimelineId { get; set; }
        public string TypeName { get; set; }
        public string DisplayName { get; set; }
        public int DisplayOrder { get; set; }
        public string GenericTypeName { get; set; }
        public string SourceTypeName { get; set; }
        public string SourceAddress { get; set; }
        public int UpdateInterval { get; set; }
        public string TextData { get; set; }
        public int UpdatedTimestamp { get; set; }
    }
}
