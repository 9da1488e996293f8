/*
 * A single shared instance passes debug errors on to the program's log.
 */
using System;
using Oblatix.CyveTor.Shared.Logging;

namespace Oblatix.CyveTor.Shared.Helpers
{
    /// <summary>The plug-ins' debug log, written to the program's log.</summary>
    public class Logging
    {
        private static readonly Logging _instance = new Logging();

        public static Logging Instance()
        {
            return _instance;
        }

        public void DebugError(string message)
        {
            // The message goes in as an argument to a "{0}" format, so braces in it are not read
            // as format items and cannot make string.Format throw.
            ApplicationLog.WriteError("{0}", message);
        }

        public void DebugError(string message, Exception exception)
        {
            ApplicationLog.WriteError("{0}: {1}", message, exception);
        }

        public void DebugCaught(Exception exception)
        {
            ApplicationLog.WriteError(exception);
        }
    }
}
