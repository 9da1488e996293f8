// Stand-in for SQL Server Compact's connection string builder (SQL Server Compact is Windows only and not served).
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder()
        {
        }

        public SqlCeConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string DataSource
        {
            get => TryGetValue("Data Source", out var value) ? (string)value : null;
            set => this["Data Source"] = value;
        }

        public string Password
        {
            get => TryGetValue("Password", out var value) ? (string)value : null;
            set => this["Password"] = value;
        }

        public int MaxDatabaseSize
        {
            get => TryGetValue("Max Database Size", out var value) ? Convert.ToInt32(value) : 0;
            set => this["Max Database Size"] = value;
        }
    }
}
