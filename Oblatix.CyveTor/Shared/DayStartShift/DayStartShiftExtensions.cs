using System;
using Oblatix.CyveTor.Shared.AppSettings;

namespace Oblatix.CyveTor.Shared.DayStartShift
{
    /// <summary>
    /// A user's day may start later than midnight (the day start shift). Days are counted as day numbers: the days
    /// since 0001-01-01, each day starting at its midnight plus the shift.
    /// </summary>
    public static class DayStartShiftExtensions
    {
        public static TimeSpan GetDayStartShiftAsTimeSpan(this IGlobalAppSettingsSnapshot snapshot)
        {
            return snapshot.GetOrDefault<bool>("ShiftDayEnabled") ? snapshot.GetOrDefault<TimeSpan>("DayStartShift") : TimeSpan.Zero;
        }

        /// <summary>The day number of the day that the local time lies in.</summary>
        public static int AsStartDate(this DateTime localTime, TimeSpan dayStartShift)
        {
            return DateTimeHelper.FromUnshiftedDateTime(localTime - dayStartShift);
        }

        /// <summary>The day number of the last day before the local time, which ends a range.</summary>
        public static int AsEndDate(this DateTime localTime, TimeSpan dayStartShift)
        {
            return DateTimeHelper.FromUnshiftedDateTime(localTime - dayStartShift - TimeSpan.FromTicks(1));
        }

        /// <summary>The local time less the day start shift: the midnight of the day that a day's start belongs to.</summary>
        public static DateTime GetShiftedTime(this DateTime localTime, TimeSpan dayStartShift)
        {
            return localTime - dayStartShift;
        }
    }
}
