/*
 * Hands out transactions through which statements and inserts run.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases.Sql
{
    public interface ISqlDatabase
    {
        Task<IDatabaseTransaction> BeginTransaction(CancellationToken cancellationToken);
    }
}
