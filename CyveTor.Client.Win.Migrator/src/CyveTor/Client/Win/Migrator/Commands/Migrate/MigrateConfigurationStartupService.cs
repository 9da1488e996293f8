/*
 * Prepares a database migration at startup and finishes it at shutdown. StartAsync reads the
 * source and target paths from the settings snapshot, and fails if the source file is missing. It
 * then upgrades the source in place and registers a MigrateConfiguration in the shared container.
 * Next it copies the source into the temp directory with progress and points the Sqlite storage
 * settings at a temp database. StopAsync moves that temp database to its final path only when the
 * migration is flagged complete, and it can delete the source. The path fields are set in
 * StartAsync, so StopAsync depends on it.
 */
using Autofac;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Shared.Storage.Sqlite;
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using System.IO;
using ConsoleWriter = CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting.MigratorConsoleWriter;
using FileCopyHelper = CyveTor.Client.Win.Migrator.Infrastructure.FileHelper;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrateConfigurationStartupService : IStartupService
    {
        private const string OldDatabaseFilename = "CyveTor.sdf";
        private const string NewDatabaseFilename = "CyveTorCore.db";

        private readonly GlobalAppSettings _appSettings;
        private readonly ISqliteConnectionStringFactory _sqliteConnectionStringFactory;
        private readonly IContainer _container;
        private readonly ProgressReport _progressReport;
        private readonly TempFileHandler _tempFileHandler;

        /// <summary>
        /// These are filled at the top of StartAsync before any check, so they hold values even
        /// when start fails on a missing source.
        /// </summary>
        private string _sourceDatabasePath = default!;
        private string _sourceDatabaseTempPath = default!;
        private string _databasePath = default!;
        /// <summary>
        /// Null when the settings have no DatabasePassword entry.
        /// </summary>
        private string? _databasePassword;
        private string _databaseTempPath = default!;

        public MigrateConfigurationStartupService(
            GlobalAppSettings appSettings,
            ISqliteConnectionStringFactory sqliteConnectionStringFactory,
            IContainer container,
            ProgressReport progressReport,
            TempFileHandler tempFileHandler)
        {
            _appSettings = appSettings;
            _sqliteConnectionStringFactory = sqliteConnectionStringFactory;
            _container = container;
            _progressReport = progressReport;
            _tempFileHandler = tempFileHandler;
        }

        public async Task<StartupServiceStartResult> StartAsync(
            CancellationToken cancellationToken)
        {
            var currentSettings = _appSettings.GetSnapshot();

            // Any setting value is turned into text. With no SourceDatabaseFile entry, the path
            // becomes the data directory plus CyveTor.sdf.
            var sourceDatabaseFilename = currentSettings
                .GetOrDefault<object>(key: "SourceDatabaseFile")?.ToString() ?? OldDatabaseFilename;

            _sourceDatabasePath = Path.Combine(currentSettings.DataDirectory, sourceDatabaseFilename);
            // Working copies get a unique temp name with _modified appended, which keeps them
            // apart from the originals in the data directory.
            _sourceDatabaseTempPath = Path.Combine(currentSettings.TempDirectory, GetModifiedDatabasePath(sourceDatabaseFilename));

            _databasePath = Path.Combine(currentSettings.DataDirectory, NewDatabaseFilename);
            _databaseTempPath = Path.Combine(currentSettings.TempDirectory, GetModifiedDatabasePath(NewDatabaseFilename));
            _databasePassword = currentSettings.GetOrDefault<object>(key: "DatabasePassword")?.ToString();

            if (!File.Exists(_sourceDatabasePath))
            {
                ConsoleWriter.Write(new ConsoleEntry.Error($"Source database '{_sourceDatabasePath}' not found, exiting..."));

                return StartupServiceStartResult.Fail;
            }

            var migrateConfiguration = new MigrateConfiguration(
                _sourceDatabasePath, _databasePassword);

            // Runs against the source file itself before the copy below, so the copy is taken from
            // the upgraded file.
            UpgradeSourceDatabase(migrateConfiguration, cancellationToken);

            // Updating the existing container lets services resolved afterwards take this
            // configuration as a dependency.
            var containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterInstance(migrateConfiguration);
            containerBuilder.Update(_container);

            ConsoleWriter.Write(new ConsoleEntry.Info("Initializing database..."));

            using (var marquee = ConsoleWriter.Progress.Marquee("Initializing database", null))
            {
                // The reporter is sized by the source file length in bytes.
                var reportProgress = _progressReport.GetReporter(
                    new FileInfo(_sourceDatabasePath).Length, 3d);

                // Created before the copy, which writes into this directory.
                if (!Directory.Exists(currentSettings.TempDirectory))
                {
                    Directory.CreateDirectory(currentSettings.TempDirectory);
                }

                await FileCopyHelper.CopyAsync(
                    _sourceDatabasePath, _sourceDatabaseTempPath, true, reportProgress, cancellationToken)
                    .ConfigureAwait(false);
            }

            // Checked after the marquee closes, so a cancellation during the copy stops start
            // before any settings change.
            cancellationToken.ThrowIfCancellationRequested();

            // A leftover file from an earlier run is removed so the new database does not begin
            // from old content.
            if (File.Exists(_databaseTempPath))
            {
                File.Delete(_databaseTempPath);
            }

            // Targets the temp file, not the final path. The final file only appears when
            // StopAsync moves it there.
            var connectionString = _sqliteConnectionStringFactory.Create(_databaseTempPath, "", true);

            // An infinite timeout means this waits as long as needed to begin the settings update.
            using (var updater = await _appSettings.BeginUpdateAsync(Timeout.InfiniteTimeSpan).ConfigureAwait(false))
            {
                updater.Set("StorageProvider", "Sqlite");
                updater.Set("ConnectionString", connectionString);

                await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
            }

            return StartupServiceStartResult.Success;
        }

        private void UpgradeSourceDatabase(MigrateConfiguration migrateConfiguration, CancellationToken cancellationToken)
        {
            SqlCeDatabaseUpgrader.Upgrade(
                SqlCeConnectionStringHelper.Create(
                    migrateConfiguration.SourceDatabasePath, migrateConfiguration.DatabasePassword),
                cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Only a completed migration replaces the target. Otherwise the temp database is left
            // in the temp directory.
            if (MigrationResult.Completed)
            {
                var currentSettings = _appSettings.GetSnapshot();

                ConsoleWriter.Write(new ConsoleEntry.Info("Replacing database..."));
                // File.Move throws if a file already exists at the target path, so an existing
                // CyveTorCore.db stops the replace.
                File.Move(_databaseTempPath, _databasePath);

                // Convert.ToBoolean turns a missing (null) value into false, so the source is kept
                // unless the setting is present. A string value must read True or False.
                var deleteSourceDatabase = Convert.ToBoolean(
                    currentSettings.GetOrDefault<object>(key: "DeleteSourceDatabase"));

                if (deleteSourceDatabase)
                {
                    ConsoleWriter.Write(new ConsoleEntry.Info("Deleting source database..."));
                    File.Delete(_sourceDatabasePath);
                }

                ConsoleWriter.Write(new ConsoleEntry.Info("Migration finished."));
            }

            // Disposed on every stop, whether or not the migration completed.
            _progressReport.Dispose();

            return Task.FromResult(true);
        }

        /// <summary>
        /// For example, CyveTor.sdf becomes the handler's unique name for it followed by _modified.
        /// </summary>
        private string GetModifiedDatabasePath(string path) => $"{_tempFileHandler.GetUniqueTempFileName(path)}_modified";
    }
}
