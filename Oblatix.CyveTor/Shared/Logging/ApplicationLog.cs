/*
 * Writes log lines to standard error, each starting with the local time to the second and a level
 * word.
 */
using System;

namespace Oblatix.CyveTor.Shared.Logging
{
    /// <summary>
    /// The program's log: its lines go to the standard error stream.
    /// </summary>
    public static class ApplicationLog
    {
        public static void WriteInfo(string message)
        {
            Write("INFO", message);
        }

        public static void WriteError(Exception exception)
        {
            Write("ERROR", exception.ToString());
        }

        public static void WriteError(string format, params object[] args)
        {
            // The text is formatted with string.Format, so literal braces must be doubled; ("{0}:
            // {1}", "load", ex) gives "load: " followed by the exception text.
            Write("ERROR", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level}: {message}");
        }
    }
}
