/*
 * Holds one deleted-entity row; CyveTorDatabaseReader.GetDeletedEntities maps such rows, then
 * swaps the entity's TimelineId for the mapped timeline's.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbDeletedEntity
    {
        public int DeletedEntityId { get; set; }
        public int TimelineId { get; set; }
        public int EntityType { get; set; }
        public int EntityId { get; set; }
        public string Key { get; set; }
        public int DeletedTimestamp { get; set; }
    }
}
