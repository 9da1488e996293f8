using System.Data.SqlServerCe;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class SqlCeDatabaseUpgrader
    {
        /// <summary>Brings the database file to the format of the engine that reads it.</summary>
        public static void Upgrade(string connectionString, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var engine = new SqlCeEngine(connectionString))
            {
                engine.Upgrade();
            }
        }
    }
}
