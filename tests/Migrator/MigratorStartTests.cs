/*
 * Checks the migrator's command-line parser, and that a migrate run whose source database is
 * missing fails before writing settings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using Xunit;

namespace CyveTor.Tests.Migrator
{
    [Collection("Migrator")]
    public class MigratorStartTests
    {
        [Fact]
        public void ParserTakesValuesAndFlagsAndSkipsUnknownArguments()
        {
            // The first argument is the command. Parameter names match regardless of case, d1 is
            // kept rather than d2, the unknown word is skipped, profiler is a flag and the
            // trailing password is not taken.
            var result = CommandLineParser.Parse(
                new[] { "migrate", "DATA-DIR", "d1", "unknown", "profiler", "data-dir", "d2", "password" },
                CommandLineParameters.All);

            Assert.Equal("migrate", result.Command);
            Assert.Equal("d1", result.Parameters["data-dir"]);
            Assert.Equal(string.Empty, result.Parameters["profiler"]);
            Assert.False(result.Parameters.ContainsKey("password"));
            Assert.Equal(2, result.Parameters.Count);
            // An empty argument list yields null instead of a result.
            Assert.Null(CommandLineParser.Parse(new string[0], CommandLineParameters.All));
        }

        [Fact]
        public async Task MissingSourceDatabaseFailsTheRunAndWritesNoSettings()
        {
            var dataDirectory = MigratorRun.CreateDirectory();
            // The source database is given as a relative name, and the error shows it joined to
            // the data directory.
            var (exitCode, output) = await MigratorRun.RunAsync("migrate", "data-dir", dataDirectory, "temp-dir", Path.Combine(dataDirectory, "temp"), "source-database-file", "old.sdf");

            Assert.Equal(1, exitCode);
            Assert.Contains($"ERROR: Source database '{Path.Combine(dataDirectory, "old.sdf")}' not found, exiting...", output);
            // The run stops before settings.json is written.
            Assert.False(File.Exists(Path.Combine(dataDirectory, "settings.json")));
            // The convert command run on the same directory returns exit code 2.
            Assert.Equal(2, (await MigratorRun.RunAsync("convert", "data-dir", dataDirectory)).ExitCode);
        }
    }
}
