/*
 * Entry point of the migrator: parses the command line, builds settings and a service container,
 * and runs the migrate command's startup services. Exit code 2 means bad usage, 0 a run that
 * reported success, and 1 a run that reported failure or threw. The source database file and its
 * password reach the migration through the settings' start values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Oblatix.CyveTor.Shared;
using CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.StartupServices;
using Shared.Storage.Sqlite;

namespace CyveTor.Client.Win.Migrator
{
    public static class Program
    {
        private const string Usage = "usage: migrate data-dir D temp-dir T [logs-dir L] [password P] [source-database-file F] [profiler]";

        public static async Task<int> Main(string[] args)
        {
            var parsed = CommandLineParser.Parse(args, CommandLineParameters.All);

            // Only the migrate command, matched case-insensitively, with both data and temp
            // directories is accepted; anything else prints the usage line.
            if (parsed == null || !string.Equals(parsed.Command, "migrate", StringComparison.OrdinalIgnoreCase)
                || !parsed.Parameters.ContainsKey(CommandLineParameters.DataDir.Name) || !parsed.Parameters.ContainsKey(CommandLineParameters.TempDir.Name))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // Cleared before the run, so any true value afterwards was set during this run.
            MigrationResult.Completed = false;
            // The profiler switch takes no value; its presence alone turns on operation measuring.
            ApplicationOperationMonitor.Instance.IsEnabled = parsed.Parameters.ContainsKey(CommandLineParameters.Profiler.Name);

            var container = CreateContainer(CreateSettings(parsed.Parameters));
            var runner = container.GetInstance<StartupServiceRunner>();
            runner.AddMigrateCommandStartupServices();

            try
            {
                return await runner.RunAsync(CancellationToken.None).ConfigureAwait(false) ? 0 : 1;
            }
            catch (Exception exception)
            {
                // Exceptions raised while running are shown by message only and end in exit code
                // 1.
                MigratorConsoleWriter.Write(new ConsoleEntry.Error(exception.Message));
                return 1;
            }
        }

        /// <summary>The settings of the run: the source file and its password go under the keys the migration reads.</summary>
        public static GlobalAppSettings CreateSettings(IReadOnlyDictionary<string, string> parameters)
        {
            var startValues = new Dictionary<string, object>();

            // Optional parameters are copied only when given, so absent ones leave their keys out
            // instead of storing null.
            if (parameters.TryGetValue(CommandLineParameters.SourceDatabaseFile.Name, out var sourceDatabaseFile))
            {
                startValues["SourceDatabaseFile"] = sourceDatabaseFile;
            }

            if (parameters.TryGetValue(CommandLineParameters.Password.Name, out var password))
            {
                startValues["DatabasePassword"] = password;
            }

            // Main has already checked that both directory keys exist, so these lookups find them.
            return new GlobalAppSettings(
                parameters[CommandLineParameters.DataDir.Name], parameters[CommandLineParameters.TempDir.Name], startValues);
        }

        public static ServiceContainer CreateContainer(GlobalAppSettings settings)
        {
            return new ServiceContainer(builder =>
            {
                builder.RegisterInstance(settings);
                // One runner instance serves as itself and as the startup service registry, so
                // both resolve to the same object.
                builder.RegisterType<StartupServiceRunner>().AsSelf().As<IStartupServiceRegistry>().SingleInstance();
                builder.RegisterType<ProgressReport>().AsSelf().SingleInstance();
                builder.RegisterType<TempFileHandler>().AsSelf().SingleInstance();
                builder.RegisterType<SqliteConnectionStringFactory>().As<ISqliteConnectionStringFactory>().SingleInstance();
                builder.RegisterType<DeviceInfoReader>().As<IDeviceInfoReader>().SingleInstance();

                // ProtectedData is Windows-only, so elsewhere PlainTextMapper is registered as the
                // text mapper.
                if (OperatingSystem.IsWindows())
                {
                    builder.RegisterType<DpapiProtector>().As<ITextMapper>().SingleInstance();
                }
                else
                {
                    builder.RegisterType<PlainTextMapper>().As<ITextMapper>().SingleInstance();
                }
            });
        }
    }
}
