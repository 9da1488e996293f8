using System.Data;

namespace Oblatix.CyveTor.Shared.Database
{
    public static class SqlCeDatabaseHelper
    {
        /// <summary>The schema version of an open database file, which its DatabaseVersion table keeps.</summary>
        public static int GetCurrentDatabaseVersion(IDbConnection connection)
        {
            return connection.ExecuteScalar<int>("select Version from DatabaseVersion");
        }
    }
}
