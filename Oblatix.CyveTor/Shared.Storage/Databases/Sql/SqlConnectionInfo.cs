/*
 * Names a database provider and its connection string, both fixed at construction.
 */
namespace Shared.Storage.Databases.Sql
{
    public class SqlConnectionInfo
    {
        public SqlConnectionInfo(string providerName, string connectionString, SqlConnectionPoolInfo poolInfo)
        {
            ProviderName = providerName;
            ConnectionString = connectionString;
        }

        public string ProviderName { get; }

        public string ConnectionString { get; }
    }
}
