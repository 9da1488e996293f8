/*
 * Prints console entries as prefixed lines, one line per entry, and offers a no-op progress scope
 * for work of unknown length.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public static class MigratorConsoleWriter
    {
        private static readonly object Lock = new object();

        public static void Write(ConsoleEntry entry)
        {
            // Serialises writes so lines from concurrent callers never interleave; for example
            // Progress(42) prints PROGRESS: 42, and an unmatched subtype throws instead of
            // printing.
            lock (Lock)
                Console.WriteLine(
                    entry switch
                    {
                        ConsoleEntry.Info i => $"INFO: {i.Message}",
                        ConsoleEntry.Error e => $"ERROR: {e.Message}",
                        ConsoleEntry.Progress p => $"PROGRESS: {p.Value}",
                        _ => throw new ArgumentOutOfRangeException(nameof(entry)),
                    });
        }

        public static class Progress
        {
            /// <summary>Work of unknown length; a console of lines shows no marquee, only the numbers reported inside it.</summary>
            public static IDisposable Marquee(string title, string description) => System.Reactive.Disposables.Disposable.Empty;
        }
    }
}
