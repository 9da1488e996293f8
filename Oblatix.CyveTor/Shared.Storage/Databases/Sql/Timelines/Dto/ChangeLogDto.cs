/*
 * The stored form of a change log together with its batch size; converting into SqlChangeLog is
 * implicit, while converting out of it needs an explicit cast.
 */
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
    /// <summary>The document of a change log.</summary>
    public class ChangeLogDto
    {
        public string ChangeLogKey { get; set; }

        public string Timestamp { get; set; }

        public string SchemaKey { get; set; }

        public int BatchSize { get; set; }

        public RandomSequence FirstSortKey { get; set; }

        public RandomSequence LastSortKey { get; set; }

        public RandomSequence SyncedSortKey { get; set; }

        public int LastId { get; set; }

        public static implicit operator SqlChangeLog(ChangeLogDto dto)
        {
            // A null DTO gives null; otherwise the key and schema key build the ChangeLog, its
            // three sort keys and last id are added, and the batch size wraps it.
            return dto == null ? null : new SqlChangeLog(
                new ChangeLog(dto.ChangeLogKey, dto.SchemaKey).WithSortKeys(dto.FirstSortKey, dto.LastSortKey, dto.SyncedSortKey).WithLastId(dto.LastId),
                dto.BatchSize);
        }

        public static explicit operator ChangeLogDto(SqlChangeLog changeLog)
        {
            // ChangeLogKey is filled from the change log's Name; every other field copied here
            // keeps its own name.
            var log = changeLog.ChangeLog;
            return new ChangeLogDto
            {
                ChangeLogKey = log.Name,
                SchemaKey = log.SchemaKey,
                BatchSize = changeLog.BatchSize,
                FirstSortKey = log.FirstSortKey,
                LastSortKey = log.LastSortKey,
                SyncedSortKey = log.SyncedSortKey,
                LastId = log.LastId
            };
        }
    }
}
