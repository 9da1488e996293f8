using System;

namespace Oblatix.CyveTor.Shared.DayStartShift
{
    public static class DateTimeHelper
    {
        /// <summary>The day number of a time that the day start shift was already taken from.</summary>
        public static int FromUnshiftedDateTime(this DateTime dateTime)
        {
            return (int)(dateTime.Ticks / TimeSpan.TicksPerDay);
        }
    }
}
