namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// The log of a timeline's changes: its name, the schema of its entities, the sort keys of its first and last
    /// change (and of the last one sent elsewhere), and the id of its last entity.
    /// </summary>
    public class ChangeLog
    {
        public ChangeLog(string name, string schemaKey)
        {
            Name = name;
            SchemaKey = schemaKey;
        }

        public string Name { get; }

        public string SchemaKey { get; }

        public RandomSequence FirstSortKey { get; private set; }

        public RandomSequence LastSortKey { get; private set; }

        public RandomSequence SyncedSortKey { get; private set; }

        public int LastId { get; private set; }

        public ChangeLog WithSortKeys(RandomSequence firstSortKey, RandomSequence lastSortKey, RandomSequence syncedSortKey)
        {
            var changeLog = (ChangeLog)MemberwiseClone();
            changeLog.FirstSortKey = firstSortKey;
            changeLog.LastSortKey = lastSortKey;
            changeLog.SyncedSortKey = syncedSortKey;
            return changeLog;
        }

        public ChangeLog WithLastId(int lastId)
        {
            var changeLog = (ChangeLog)MemberwiseClone();
            changeLog.LastId = lastId;
            return changeLog;
        }
    }
}
