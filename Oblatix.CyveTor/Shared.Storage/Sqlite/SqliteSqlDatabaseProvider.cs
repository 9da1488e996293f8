/*
 * Makes a SQLite database from connection info, using only its connection string; each call makes
 * a new instance.
 */
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Sqlite
{
    public class SqliteSqlDatabaseProvider
    {
        public ISqlDatabase Get(SqlConnectionInfo connectionInfo)
        {
            return new SqliteSqlDatabase(connectionInfo.ConnectionString);
        }
    }
}
