/*
 * Adds four startup services to the registry for the migrate command and chains the calls. The
 * service that writes the storage provider and connection string settings is added first.
 */
using Oblatix.CyveTor.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.DatabaseInitialization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrateCommandStartupServiceRegistryExtensions
    {
        public static IStartupServiceRegistry AddMigrateCommandStartupServices(
            this IStartupServiceRegistry startupServiceRegistry) =>
                startupServiceRegistry
                    .Add<MigrateConfigurationStartupService>()
                    .Add<StorageConfigurationService>()
                    .Add<DatabaseInitializationService>()
                    .Add<MigrationStartupService>();
    }
}
