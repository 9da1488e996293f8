namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    /// <summary>Where a change log made the entity of a key: the entity's id and the sort key of its change.</summary>
    public class EntityKeyItem
    {
        public EntityKeyItem(string entityType, string key, int sortKey, int entityId)
        {
            EntityType = entityType;
            Key = key;
            SortKey = sortKey;
            EntityId = entityId;
        }

        public string EntityType { get; }

        public string Key { get; }

        public int SortKey { get; }

        public int EntityId { get; }
    }
}
