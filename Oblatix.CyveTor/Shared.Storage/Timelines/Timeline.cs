using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
    /// <summary>A timeline of the storage: the name of its change log and the schema of its entities.</summary>
    public class Timeline
    {
        public Timeline(string id, ChangeLogSchema schema)
        {
            Id = id;
            Schema = schema;
        }

        public string Id { get; }

        public ChangeLogSchema Schema { get; }
    }
}
