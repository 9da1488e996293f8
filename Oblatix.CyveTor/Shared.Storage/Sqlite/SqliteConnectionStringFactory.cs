/*
 * Builds SQLite connection strings with connection pooling turned off, choosing whether a missing
 * file is created.
 */
using Microsoft.Data.Sqlite;

namespace Shared.Storage.Sqlite
{
    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        public string Create(string databasePath, string password, bool createIfMissing)
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = databasePath,
                Mode = createIfMissing ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false
            };

            // A null or empty password leaves the Password key out of the string entirely.
            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            return builder.ConnectionString;
        }
    }
}
