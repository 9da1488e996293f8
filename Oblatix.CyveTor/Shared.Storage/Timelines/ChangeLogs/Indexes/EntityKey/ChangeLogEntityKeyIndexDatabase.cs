/*
 * Writes entity-key index rows into the EntityKeys table inside a caller's transaction, one row
 * per item, each tagged with the change log's name.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    public class ChangeLogEntityKeyIndexDatabase : IChangeLogEntityKeyIndexDatabase
    {
        public async Task AddAsync(IDatabaseTransaction transaction, string changeLogName, EntityKeyItem[] items, CancellationToken cancellationToken)
        {
            // One INSERT per item, awaited in array order; an empty array runs nothing. Committing
            // or rolling back is left to whoever owns the transaction, so rows from earlier items
            // stay pending in it if a later insert throws.
            foreach (var item in items)
            {
                await transaction.ExecuteAsync(
                    "INSERT INTO EntityKeys (ChangeLog, EntityType, Key, SortKey, EntityId) VALUES (@ChangeLog, @EntityType, @Key, @SortKey, @EntityId)",
                    new[]
                    {
                        DbQueryParameter.Create("ChangeLog", changeLogName),
                        DbQueryParameter.Create("EntityType", item.EntityType),
                        DbQueryParameter.Create("Key", item.Key),
                        DbQueryParameter.Create("SortKey", item.SortKey),
                        DbQueryParameter.Create("EntityId", item.EntityId)
                    },
                    cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
