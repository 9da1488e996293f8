namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public class EntitySchema
    {
        public EntitySchema(string keyName)
        {
            KeyName = keyName;
        }

        /// <summary>The value an entity is known by across changes; null when it has none.</summary>
        public string KeyName { get; }
    }
}
