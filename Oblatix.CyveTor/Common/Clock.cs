using System;

namespace Oblatix.CyveTor.Common
{
    /// <summary>
    /// The program's clock.
    /// </summary>
    public static class Clock
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }
    }
}
