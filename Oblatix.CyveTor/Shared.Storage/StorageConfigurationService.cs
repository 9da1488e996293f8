/*
 * At startup, reads the storage provider and connection string from a settings snapshot and builds
 * the SQLite database through the provider. It then registers that database, along with the
 * document, timeline and entity-key index services, as instances in the service registry. Only the
 * provider name Sqlite is accepted; any other name stops startup with an exception. Stopping does
 * nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.StartupServices;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

namespace Shared.Storage
{
    /// <summary>Registers the databases of the storage that the settings name (its provider and connection string).</summary>
    public class StorageConfigurationService : IStartupService
    {
        private readonly GlobalAppSettings _appSettings;
        private readonly IServiceRegistry _serviceRegistry;
        private readonly SqliteSqlDatabaseProvider _sqliteProvider;

        public StorageConfigurationService(GlobalAppSettings appSettings, IServiceRegistry serviceRegistry, SqliteSqlDatabaseProvider sqliteProvider)
        {
            _appSettings = appSettings;
            _serviceRegistry = serviceRegistry;
            _sqliteProvider = sqliteProvider;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            var settings = _appSettings.GetSnapshot();
            // Get throws when the setting is absent; a setting present as JSON null yields null,
            // which then fails the check below.
            var provider = settings.Get<string>("StorageProvider");

            // Compared without case, so "sqlite" or "SQLITE" pass too.
            if (!string.Equals(provider, "Sqlite", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException($"Storage provider '{provider}' is not known.");
            }

            var database = _sqliteProvider.Get(new SqlConnectionInfo(provider, settings.Get<string>("ConnectionString"), null));

            // Registered under its static type ISqlDatabase; the DocumentDatabase below wraps this
            // same instance.
            _serviceRegistry.RegisterInstance(database);
            _serviceRegistry.RegisterInstance(new DocumentDatabase(database));
            _serviceRegistry.RegisterInstance(new SqlDocumentDatabase());
            _serviceRegistry.RegisterInstance<ISqlTimelineDatabaseProvider>(new TimelineDbProvider());
            _serviceRegistry.RegisterInstance<ITimelineService>(new TimelineService());
            _serviceRegistry.RegisterInstance<IChangeLogEntityKeyIndexDatabase>(new ChangeLogEntityKeyIndexDatabase());

            return Task.FromResult(StartupServiceStartResult.Success);
        }

        /// <summary>
        /// Registrations are left in place; there is nothing to release.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
