using System;

namespace Oblatix.CyveTor.Shared.DayStartShift
{
    public static class Helpers
    {
        /// <summary>The midnight that the day of the given day number begins at.</summary>
        public static DateTime TicksToDate(int date)
        {
            return new DateTime(date * TimeSpan.TicksPerDay);
        }
    }
}
