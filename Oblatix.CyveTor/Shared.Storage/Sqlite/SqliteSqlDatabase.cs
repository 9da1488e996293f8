/*
 * Opens SQLite transactions from a connection string kept at construction. Each BeginTransaction
 * call makes a new connection, opens it, starts a transaction on it and hands both to a
 * SqliteDatabaseTransaction.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
    /// <summary>A SQLite database file; each transaction has a connection of its own.</summary>
    public class SqliteSqlDatabase : ISqlDatabase
    {
        private readonly string _connectionString;

        public SqliteSqlDatabase(string connectionString)
        {
            _connectionString = connectionString;
        }

        public async Task<IDatabaseTransaction> BeginTransaction(CancellationToken cancellationToken)
        {
            var connection = new SqliteConnection(_connectionString);
            // The connection must be open before BeginTransaction is called on it; the token
            // cancels only this open.
            await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            return new SqliteDatabaseTransaction(connection, connection.BeginTransaction());
        }
    }
}
