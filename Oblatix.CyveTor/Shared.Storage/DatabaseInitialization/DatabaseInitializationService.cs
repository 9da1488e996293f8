/*
 * A startup service that makes the storage tables at start and does nothing at stop. Each
 * statement uses IF NOT EXISTS, so running it on every start leaves existing tables and their rows
 * as they are.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.DatabaseInitialization
{
    /// <summary>Makes the storage's tables in a new database.</summary>
    public class DatabaseInitializationService : IStartupService
    {
        /// <summary>
        /// Documents holds one row per id in each collection through its composite primary key;
        /// Sequence is keyed by name, and the other two tables have no key.
        /// </summary>
        private const string Schema = @"
CREATE TABLE IF NOT EXISTS Documents (Collection TEXT NOT NULL, Id TEXT NOT NULL, Revision TEXT NOT NULL, UpdatedUtc TEXT NOT NULL, Document TEXT NOT NULL, PRIMARY KEY (Collection, Id));
CREATE TABLE IF NOT EXISTS DocumentIndexes (Collection TEXT NOT NULL, Name TEXT NOT NULL, Value TEXT, Id TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS [Sequence] ([Name] TEXT PRIMARY KEY, [Value] INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS EntityKeys (ChangeLog TEXT NOT NULL, EntityType TEXT NOT NULL, Key TEXT, SortKey INTEGER NOT NULL, EntityId INTEGER NOT NULL);";

        private readonly ISqlDatabase _database;

        public DatabaseInitializationService(ISqlDatabase database)
        {
            _database = database;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            // The four tables are made in one transaction; when a statement fails, Commit is never
            // reached and the transaction is disposed uncommitted.
            using (var transaction = await _database.BeginTransaction(cancellationToken).ConfigureAwait(false))
            {
                await transaction.ExecuteAsync(Schema, null, cancellationToken).ConfigureAwait(false);
                transaction.Commit();
            }

            return StartupServiceStartResult.Success;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
