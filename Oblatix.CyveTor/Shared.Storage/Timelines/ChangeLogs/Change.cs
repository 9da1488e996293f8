namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// One change of a change log: an entity of a type made with its values. The change's place in the log is both
    /// its order and the id of the entity it makes; its sort key orders it among changes made elsewhere.
    /// </summary>
    public class Change
    {
        public Change(RandomSequence sortKey, string entityType, int order, EntityValues values)
        {
            SortKey = sortKey;
            EntityType = entityType;
            Order = order;
            Values = values;
        }

        public RandomSequence SortKey { get; }

        public string EntityType { get; }

        public int Order { get; }

        public int Id => Order;

        public EntityValues Values { get; }
    }
}
