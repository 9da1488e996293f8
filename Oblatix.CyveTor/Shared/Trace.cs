using System;
using Oblatix.CyveTor.Shared.Logging;

namespace Oblatix.CyveTor.Shared
{
    /// <summary>Writes what went wrong to the program's log.</summary>
    public static class Trace
    {
        public static void Log(Exception exception)
        {
            ApplicationLog.WriteError(exception);
        }
    }
}
