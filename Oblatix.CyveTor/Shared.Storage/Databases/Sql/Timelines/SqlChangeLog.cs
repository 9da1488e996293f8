using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>A change log as the SQL database keeps it: in batches of a number of changes.</summary>
    public class SqlChangeLog
    {
        /// <summary>The number of changes a new change log keeps in one batch.</summary>
        public const int DefaultBatchSize = 100;

        public SqlChangeLog(ChangeLog changeLog, int batchSize)
        {
            ChangeLog = changeLog;
            BatchSize = batchSize;
        }

        public ChangeLog ChangeLog { get; }

        public int BatchSize { get; }
    }
}
