using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    /// <summary>Finds a change log's entities by their keys.</summary>
    public interface IChangeLogEntityKeyIndexDatabase
    {
        Task AddAsync(IDatabaseTransaction transaction, string changeLogName, EntityKeyItem[] items, CancellationToken cancellationToken);
    }
}
