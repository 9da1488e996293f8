/*
 * Keeps documents in a Documents table and their index values in a DocumentIndexes table, with
 * per-collection id numbers in a Sequence table. Every statement runs in the caller's transaction,
 * and committing is left to the caller. A write first settles the id, then takes one timestamp,
 * inserts or conditionally updates the document row, and finally replaces the document's index
 * rows. Reads select by collection and an optional id, in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// The table both document databases keep their documents in: one row a document (its collection, id, revision,
    /// time of writing and JSON text), and one row an index value of a document.
    /// </summary>
    internal static class DocumentStore
    {
        /// <summary>Writes a document; a new one without an id gets the next number of its collection.</summary>
        public static async Task<(string Id, DocumentTimestamp Timestamp)> WriteAsync(
            IDatabaseTransaction transaction, string collection, string id, bool isNew, string expectedRevision,
            string json, IEnumerable<(string Name, object Value, bool IsUnique)> indexes, CancellationToken cancellationToken)
        {
            // For new documents, an id of null, empty or "0" counts as unset; an int id member
            // left at 0 is formatted as "0" and so is numbered here. Updates always keep the id
            // given.
            if (isNew && (string.IsNullOrEmpty(id) || id == "0"))
            {
                id = (await NextIdAsync(transaction, collection, cancellationToken).ConfigureAwait(false)).ToString(CultureInfo.InvariantCulture);
            }

            // A single timestamp supplies both the revision (its 16 hex digits) and UpdatedUtc
            // (round-trip "o" text), so the two always describe the same write.
            var timestamp = TimestampHelper.Next();
            var parameters = new[]
            {
                DbQueryParameter.Create("Collection", collection),
                DbQueryParameter.Create("Id", id),
                DbQueryParameter.Create("Revision", timestamp.ToString()),
                DbQueryParameter.Create("UpdatedUtc", ((DateTime)timestamp).ToString("o", CultureInfo.InvariantCulture)),
                DbQueryParameter.Create("Document", json),
                DbQueryParameter.Create("ExpectedRevision", expectedRevision)
            };

            if (isNew)
            {
                await transaction.ExecuteAsync(
                    "INSERT INTO Documents (Collection, Id, Revision, UpdatedUtc, Document) VALUES (@Collection, @Id, @Revision, @UpdatedUtc, @Document)",
                    parameters, cancellationToken).ConfigureAwait(false);
            }
            else if (await transaction.ExecuteAsync(
                         "UPDATE Documents SET Revision = @Revision, UpdatedUtc = @UpdatedUtc, Document = @Document " +
                         "WHERE Collection = @Collection AND Id = @Id AND (@ExpectedRevision IS NULL OR Revision = @ExpectedRevision)",
                         parameters, cancellationToken).ConfigureAwait(false) == 0)
            {
                // Zero updated rows means either no row has this collection and id, or its
                // revision differs from the expected one, as when another write stored a newer
                // revision after this document was read. A null expected revision skips the
                // revision comparison.
                throw new InvalidOperationException($"Document '{collection}/{id}' is missing or was changed since it was read.");
            }

            // Runs after the document row is written, so a unique-index conflict throws before the
            // caller commits and the document write is left uncommitted as well.
            await WriteIndexesAsync(transaction, collection, id, indexes, cancellationToken).ConfigureAwait(false);

            // For a new document without an id, the returned id is the generated number as text,
            // for example "1" for the first document of a collection.
            return (id, timestamp);
        }

        /// <summary>The documents of a collection (one, when an id is given): id, revision and JSON text.</summary>
        public static Task<IReadOnlyList<DbRow>> ReadAsync(
            IDatabaseTransaction transaction, string collection, string id, CancellationToken cancellationToken)
        {
            // A null id makes "@Id IS NULL" true, which returns the whole collection. The columns
            // come back in the order Id, Revision, UpdatedUtc, Document.
            return transaction.QueryAsync(
                "SELECT Id, Revision, UpdatedUtc, Document FROM Documents WHERE Collection = @Collection AND (@Id IS NULL OR Id = @Id) ORDER BY rowid",
                new[] { DbQueryParameter.Create("Collection", collection), DbQueryParameter.Create("Id", id) },
                cancellationToken);
        }

        /// <summary>
        /// Rewrites the full set of a document's index rows, so values that no longer apply do not
        /// stay behind.
        /// </summary>
        private static async Task WriteIndexesAsync(
            IDatabaseTransaction transaction, string collection, string id,
            IEnumerable<(string Name, object Value, bool IsUnique)> indexes, CancellationToken cancellationToken)
        {
            // These two parameters form the start of every index's parameter list and are also the
            // key of the delete.
            var key = new[] { DbQueryParameter.Create("Collection", collection), DbQueryParameter.Create("Id", id) };
            // Deleting first keeps the document's own earlier values from counting as a conflict
            // in the unique check below.
            await transaction.ExecuteAsync("DELETE FROM DocumentIndexes WHERE Collection = @Collection AND Id = @Id", key, cancellationToken).ConfigureAwait(false);

            foreach (var index in indexes)
            {
                // DateTime values are written in round-trip "o" form and all other values in
                // invariant culture, so 1.5 becomes "1.5" whatever the machine's locale is.
                var value = index.Value is DateTime time ? time.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(index.Value, CultureInfo.InvariantCulture);
                var parameters = key.Concat(new[] { DbQueryParameter.Create("Name", index.Name), DbQueryParameter.Create("Value", value) }).ToArray();

                // A match means another document of the same collection already holds this index
                // name and value, because this document's own rows were deleted above.
                if (index.IsUnique && (await transaction.QueryAsync(
                        "SELECT Id FROM DocumentIndexes WHERE Collection = @Collection AND Name = @Name AND Value = @Value",
                        parameters, cancellationToken).ConfigureAwait(false)).Any())
                {
                    throw new InvalidOperationException($"Another document of '{collection}' has {index.Name} '{value}'.");
                }

                await transaction.ExecuteAsync(
                    "INSERT INTO DocumentIndexes (Collection, Name, Value, Id) VALUES (@Collection, @Name, @Value, @Id)",
                    parameters, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Keeps one counter row per collection, named "Documents_" plus the collection. The first
        /// call creates the row at 0 and raises it to 1, so ids go 1, 2, 3 and so on.
        /// </summary>
        private static async Task<int> NextIdAsync(IDatabaseTransaction transaction, string collection, CancellationToken cancellationToken)
        {
            var name = new[] { DbQueryParameter.Create("Name", "Documents_" + collection) };
            await transaction.ExecuteAsync("INSERT OR IGNORE INTO [Sequence] ([Name], [Value]) VALUES (@Name, 0)", name, cancellationToken).ConfigureAwait(false);
            await transaction.ExecuteAsync("UPDATE [Sequence] SET [Value] = [Value] + 1 WHERE [Name] = @Name", name, cancellationToken).ConfigureAwait(false);
            var rows = await transaction.QueryAsync("SELECT [Value] FROM [Sequence] WHERE [Name] = @Name", name, cancellationToken).ConfigureAwait(false);
            // The value is read back inside the same transaction, so it is the number this call
            // just set.
            return Convert.ToInt32(rows[0][0], CultureInfo.InvariantCulture);
        }
    }
}
