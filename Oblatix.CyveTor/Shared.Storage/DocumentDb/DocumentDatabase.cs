/*
 * Stores documents of registered types as JSON through the shared document table. A type must be
 * registered with Configure before CreateAsync or UpdateAsync is called for it. Each write opens
 * its own transaction, hands the configuration's id, revision and index values to DocumentStore,
 * commits, and then lets the configuration put the stored id and metadata back on the document.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// Keeps documents of the configured types as JSON in the database, each write in a transaction of its own.
    /// </summary>
    public class DocumentDatabase
    {
        private readonly ISqlDatabase _database;
        /// <summary>
        /// Keyed by the exact generic type, so calling Configure again for a type replaces its
        /// earlier configuration.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _configurations = new ConcurrentDictionary<Type, object>();

        public DocumentDatabase(ISqlDatabase database)
        {
            _database = database;
        }

        public void Configure<T>(DocumentConfiguration<T> configuration)
        {
            _configurations[typeof(T)] = configuration;
        }

        /// <summary>
        /// The callback gets a fresh configuration and must return the one to register, usually the
        /// same instance after chained calls.
        /// </summary>
        public void Configure<T>(Func<DocumentConfiguration<T>, DocumentConfiguration<T>> configure)
        {
            Configure(configure(DocumentConfiguration.Create<T>()));
        }

        public Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return WriteAsync(document, true, cancellationToken);
        }

        public Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return WriteAsync(document, false, cancellationToken);
        }

        private async Task<T> WriteAsync<T>(T document, bool isNew, CancellationToken cancellationToken)
        {
            // The lookup uses the static type T, not the runtime type; a type that was never
            // configured throws KeyNotFoundException here.
            var configuration = (DocumentConfiguration<T>)_configurations[typeof(T)];

            using (var transaction = await _database.BeginTransaction(cancellationToken).ConfigureAwait(false))
            {
                // New documents skip the revision check because null is passed as the expected
                // revision; updates pass the document's own revision.
                var stored = await DocumentStore.WriteAsync(
                    transaction, configuration.Name, configuration.GetId(document), isNew, isNew ? null : configuration.GetRevision(document),
                    Serializer.Serialize(document), configuration.GetIndexes(document), cancellationToken).ConfigureAwait(false);
                // Commit is reached only when the document and every index row are written, so a
                // thrown conflict leaves nothing committed.
                transaction.Commit();

                return configuration.WithStoredValues(document, stored.Id, stored.Timestamp);
            }
        }
    }
}
