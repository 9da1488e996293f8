/*
 * Immutable holder for the source database path and password. The migrate startup service builds
 * it and registers it in the container for services that resolve it later.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfiguration
    {
        private readonly string _sourceDatabasePath;
        private readonly string _databasePassword;

        public string SourceDatabasePath => _sourceDatabasePath;
        public string DatabasePassword => _databasePassword;

        public MigrateConfiguration(
            string sourceDatabasePath, string databasePassword)
        {
            _sourceDatabasePath = sourceDatabasePath;
            _databasePassword = databasePassword;
        }
    }
}
