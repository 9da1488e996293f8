// Stand-in for SQL Server Compact's engine (SQL Server Compact is Windows only and not served). SQLite files have one
// format, so an upgrade converts nothing: it checks that the file opens as a database, and fails where it does not.
namespace System.Data.SqlServerCe
{
    public class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void Upgrade()
        {
            using (var connection = new SqlCeConnection(_connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA schema_version";
                    command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
