/*
 * Gives migrator tests a fresh directory and runs the migrator's Main in-process, returning its
 * exit code and everything it wrote to the console.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator;

namespace CyveTor.Tests.Migrator
{
    /// <summary>Runs the migrator's start as its command line does, with its console lines caught.</summary>
    public static class MigratorRun
    {
        public static string CreateDirectory()
        {
            // A GUID in N format keeps each run's directory apart under one shared parent.
            var directory = Path.Combine(Path.GetTempPath(), "migrator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }

        public static async Task<(int ExitCode, string Output)> RunAsync(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                return (await Program.Main(args), output.ToString());
            }
            finally
            {
                // Console.Out is process-wide, so it is restored even if Main throws; tests
                // calling this share the Migrator collection so captures do not mix.
                Console.SetOut(original);
            }
        }
    }
}
