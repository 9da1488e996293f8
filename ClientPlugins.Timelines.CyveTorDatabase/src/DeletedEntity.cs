/*
 * Plain property bag that CreateDeletedEntity fills from a DbDeletedEntity row, holding ids, an
 * integer entity type code, key and timestamp.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase
{
    public class DeletedEntity
    {
        public int DeletedEntityId { get; set; }
        public int TimelineId { get; set; }
        public int EntityType { get; set; }
        public int EntityId { get; set; }
        public string Key { get; set; }
        public int DeletedTimestamp { get; set; }
    }
}
