/*
 * Each document type gets a configuration through Configure before use; reads and writes look it
 * up by type and use the type's short name as the collection. Documents are serialized to JSON on
 * write and deserialized on read, and the configuration attaches the stored id and timestamp to
 * each result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;
using Shared.Storage.DocumentDb.Sql;

namespace Shared.Storage.Databases.Sql
{
    /// <summary>
    /// Keeps documents of the configured types as JSON in the database, within the caller's transaction.
    /// </summary>
    public class SqlDocumentDatabase
    {
        /// <summary>
        /// Keyed by type; each value is the SqlDocumentConfiguration&lt;T&gt; of that type, cast
        /// back in GetConfiguration.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _configurations = new ConcurrentDictionary<Type, object>();

        public void Configure<T>(Action<SqlDocumentConfiguration<T>> configure)
        {
            var configuration = new SqlDocumentConfiguration<T>();
            configure(configuration);
            // Configuring a type again replaces its earlier configuration.
            _configurations[typeof(T)] = configuration;
        }

        public async Task<IEnumerable<T>> GetAsync<T>(IDatabaseTransaction transaction, DocumentQuery query, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var rows = await DocumentStore.ReadAsync(transaction, typeof(T).Name, query.DocumentId, cancellationToken).ConfigureAwait(false);

            // Row columns used: 0 is the id, 1 the timestamp text, 3 the JSON; ToArray
            // deserializes every row before the method returns.
            return rows.Select(row => configuration.WithMetadata(
                Serializer.Deserialize<T>((string)row[3]), (string)row[0], TimestampHelper.ToTimestamp((string)row[1]))).ToArray();
        }

        public Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            return WriteAsync(transaction, document, true, cancellationToken);
        }

        public Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            return WriteAsync(transaction, document, false, cancellationToken);
        }

        private async Task<T> WriteAsync<T>(IDatabaseTransaction transaction, T document, bool isNew, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            // A new document passes no timestamp, while an update passes the document's current
            // one; no index values are written.
            var stored = await DocumentStore.WriteAsync(
                transaction, typeof(T).Name, configuration.GetId(document), isNew, isNew ? null : configuration.GetTimestamp(document),
                Serializer.Serialize(document), new (string, object, bool)[0], cancellationToken).ConfigureAwait(false);

            return configuration.WithMetadata(document, stored.Id, stored.Timestamp);
        }

        private SqlDocumentConfiguration<T> GetConfiguration<T>()
        {
            // A type that was never configured throws KeyNotFoundException here.
            return (SqlDocumentConfiguration<T>)_configurations[typeof(T)];
        }
    }
}
