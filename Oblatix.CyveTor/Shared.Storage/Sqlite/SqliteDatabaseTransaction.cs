/*
 * Runs SQL on one SQLite connection inside one transaction and owns both, disposing them together.
 * Every command is bound to the transaction, and parameters are named with a leading "@". Queries
 * are read fully into memory before they return, and nothing is kept unless Commit is called
 * before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
    public class SqliteDatabaseTransaction : IDatabaseTransaction
    {
        private readonly SqliteConnection _connection;
        private readonly SqliteTransaction _transaction;

        public SqliteDatabaseTransaction(SqliteConnection connection, SqliteTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }

        /// <summary>
        /// Returns the number of affected rows; DocumentStore relies on a count of 0 to detect a
        /// failed update.
        /// </summary>
        public async Task<int> ExecuteAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                return await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// All rows are buffered into a list and the reader is closed before returning, so callers
        /// can issue further commands on the same connection.
        /// </summary>
        public async Task<IReadOnlyList<DbRow>> QueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
        {
            var rows = new List<DbRow>();

            using (var command = CreateCommand(sql, parameters))
            using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
            {
                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // DBNull is turned into null, so callers only need to test for null.
                    rows.Add(new DbRow(values.Select(v => v is DBNull ? null : v).ToArray()));
                }
            }

            return rows;
        }

        public async Task InsertAsync(SqlTable table, DbRow[] rows, CancellationToken cancellationToken)
        {
            var sql = $"INSERT INTO [{table.Name}] ({string.Join(", ", table.Columns.Select(c => $"[{c}]"))}) " +
                      $"VALUES ({string.Join(", ", table.Columns.Select((c, i) => "@p" + i))})";

            foreach (var row in rows)
            {
                await ExecuteAsync(sql, row.Values.Select((v, i) => DbQueryParameter.Create("p" + i, v)).ToArray(), cancellationToken).ConfigureAwait(false);
            }
        }

        public void Commit()
        {
            _transaction.Commit();
        }

        /// <summary>
        /// Disposing the transaction before Commit discards its changes, and the connection is
        /// closed afterwards because this object owns it.
        /// </summary>
        public void Dispose()
        {
            _transaction.Dispose();
            _connection.Dispose();
        }

        private SqliteCommand CreateCommand(string sql, DbQueryParameter[] parameters)
        {
            var command = _connection.CreateCommand();
            // Microsoft.Data.Sqlite requires a command on a connection with an open transaction to
            // name that transaction; otherwise it throws.
            command.Transaction = _transaction;
            command.CommandText = sql;

            foreach (var parameter in parameters ?? new DbQueryParameter[0])
            {
                // "Id" and "@Id" both become "@Id". A null value is passed as DBNull, so SQL sees
                // NULL and a test such as "@ExpectedRevision IS NULL" is true.
                command.Parameters.AddWithValue("@" + parameter.Name.TrimStart('@'), parameter.Value ?? DBNull.Value);
            }

            return command;
        }
    }
}
