using System;

namespace Oblatix.CyveTor.Shared.DayStartShift
{
    public static class WindowsDayStartShiftHelper
    {
        /// <summary>The local time that the day of the given day number starts at.</summary>
        public static DateTime AsStartDateTime(int date, TimeSpan dayStartShift)
        {
            return new DateTime(date * TimeSpan.TicksPerDay) + dayStartShift;
        }
    }
}
