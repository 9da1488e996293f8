using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Serialization.Dtos;

namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>
    /// A change log's tables: <c>ChangeLog_{name}_Data</c> (Id, Content: a batch of changes as UTF-8 JSON) and
    /// <c>Change{name}</c> (Sequence: the sort key sequence of a batch's last change, Identifier: the batch's id).
    /// </summary>
    public class TimelineDbProvider : ISqlTimelineDatabaseProvider
    {
        public static string GetSafeName(string changeLogKey)
        {
            return new string(changeLogKey.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        }

        public SqlTable CreateContentTable(string changeLogKey)
        {
            return new SqlTable($"ChangeLog_{GetSafeName(changeLogKey)}_Data", "Id", "Content");
        }

        public async Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            var name = GetSafeName(changeLogKey);
            await transaction.ExecuteAsync($"CREATE TABLE [ChangeLog_{name}_Data] (Id INTEGER PRIMARY KEY, Content BLOB NOT NULL)", null, cancellationToken).ConfigureAwait(false);
            await transaction.ExecuteAsync($"CREATE TABLE [Change{name}] (Sequence INTEGER NOT NULL, Identifier INTEGER NOT NULL)", null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>The changes of a change log in the order they were written: its batches by id, each batch in its own order.</summary>
        public async Task<ChangeDto[]> GetChangesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            var table = CreateContentTable(changeLogKey);
            var rows = await transaction.QueryAsync($"SELECT [{table.Columns[1]}] FROM [{table.Name}] ORDER BY [{table.Columns[0]}]", null, cancellationToken).ConfigureAwait(false);
            return rows.SelectMany(row => Serializer.DeserializeUtf8<ChangeDto[]>((byte[])row[0])).ToArray();
        }
    }
}
