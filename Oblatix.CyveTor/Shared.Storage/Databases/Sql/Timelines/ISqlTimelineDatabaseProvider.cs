using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>The tables of a change log: its content (the batches of changes) and its changes (which batch ends where).</summary>
    public interface ISqlTimelineDatabaseProvider
    {
        SqlTable CreateContentTable(string changeLogKey);

        Task CreateTablesAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken);
    }
}
