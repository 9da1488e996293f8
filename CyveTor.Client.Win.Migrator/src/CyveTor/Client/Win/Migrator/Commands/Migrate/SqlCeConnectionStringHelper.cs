/*
 * Builds a SQL Server Compact connection string from a database file path and an optional
 * password.
 */
using System.Data.SqlServerCe;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class SqlCeConnectionStringHelper
    {
        public static string Create(string databasePath, string databasePassword)
        {
            var builder = new SqlCeConnectionStringBuilder { DataSource = databasePath };

            // A null or empty password is left out, so the string then names only the data source.
            if (!string.IsNullOrEmpty(databasePassword))
            {
                builder.Password = databasePassword;
            }

            return builder.ConnectionString;
        }
    }
}
