/*
 * Compares, formats, parses and splits dates and times. Formatting uses the invariant culture, so
 * output doesn't vary with the machine's locale; the nullable SQL formatters throw on null and the
 * non-nullable ones route through them. Parsing first tries the exact ISO 8601 pattern and falls
 * back to a general parse, both adjusted to UTC.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// F digits drop trailing zeros and K writes the offset or Z, so whole seconds print with
        /// no fraction.
        /// </summary>
        private const string Iso8601FormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFFK";

        public static DateTime GetMinTime(DateTime time1, DateTime time2)
        {
            return time1 < time2 ? time1 : time2;
        }

        public static DateTime GetMaxTime(DateTime time1, DateTime time2)
        {
            return time1 > time2 ? time1 : time2;
        }

        /// <summary>
        /// The offset is local minus UTC: local 14:00 with UTC 12:00 gives +2 hours. The
        /// constructor throws if the offset isn't whole minutes or conflicts with the local value's
        /// Kind.
        /// </summary>
        public static DateTimeOffset CreateDateTimeOffset(DateTime localTime, DateTime utcTime)
        {
            return new DateTimeOffset(localTime, localTime - utcTime);
        }

        public static string FormatIso8601(this DateTimeOffset time)
        {
            return time.ToString(Iso8601FormatString, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToSqlString(this DateTime time)
        {
            return ((DateTime?) time).ToSqlString();
        }

        public static string ToSqlString(this DateTime? time)
        {
            if (!time.HasValue)
                throw new ArgumentNullException(nameof(time));

            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", time);
        }

        public static string ToSqlString(this DateTimeOffset time)
        {
            return ((DateTimeOffset?)time).ToSqlString();
        }

        public static string ToSqlString(this DateTimeOffset? time)
        {
            if (!time.HasValue)
                throw new ArgumentNullException(nameof(time));

            // Adds the literal UTC followed by the offset from K, as in UTC+02:00.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff 'UTC'K}", time);
        }

        public static DateTime ParseJsonDateTime(this string time)
        {
            // Text with an offset or Z is converted to UTC; the fallback accepts layouts the exact
            // pattern rejects and throws when nothing fits.
            if (DateTime.TryParseExact(time, Iso8601FormatString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime result))
                return result;

            return DateTime.Parse(time, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        public static DateTimeOffset ParseJsonDateTimeOffset(this string time)
        {
            if (DateTimeOffset.TryParseExact(time, Iso8601FormatString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTimeOffset result))
                return result;

            return DateTimeOffset.Parse(time, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Part of the interval that falls on the date's day, clipped to its midnight and the next
        /// one. Start 22:00 the evening before and end 03:00 give 3 hours; an interval that ends
        /// before the day gives a negative span.
        /// </summary>
        public static TimeSpan GetDateDuration(this DateTime date, DateTime startTime, DateTime endTime)
        {
            var dateTime = date.Date;
            DateTime start = dateTime > startTime ? dateTime : startTime;
            return (dateTime.AddDays(1) < endTime ? dateTime.AddDays(1) : endTime) - start;
        }

        public static IEnumerable<DateTime> GetDatesBetween(DateTime start, DateTime end, DayOfWeek[] daysOfWeek)
        {
            // Starts at the start's midnight and stops before end, so end's own day is kept only
            // when end is past midnight; a null day list keeps every day.
            for (DateTime date = start.Date; date < end; date = date.AddDays(1))
            {
                // If daysOfWeek is not specified, then all days should be returned
                if (daysOfWeek == null || daysOfWeek.Contains(date.DayOfWeek))
                    yield return date;
            }
        }

        public static DateTime GetWeekFirstDate(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            // Steps back to the week's first day: Monday first and a Wednesday subtracts 3 − 1 =
            // 2; Saturday first and a Thursday subtracts 7 − (6 − 4) = 5, the Saturday before.
            date = date.AddDays(-(
                firstDayOfWeek == date.DayOfWeek
                    ? 0
                    : firstDayOfWeek > date.DayOfWeek
                        ? 7 - (firstDayOfWeek - date.DayOfWeek)
                        : date.DayOfWeek - firstDayOfWeek));
            return date.Date;
        }

        public static DateTime GetMonthFirstDate(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTimeOffset GetMonthFirstDate(this DateTimeOffset date)
        {
            // Keeps the input's offset, so the result is midnight on the first of the month in
            // that offset.
            return new DateTimeOffset(date.Year, date.Month, 1, 0, 0, 0, date.Offset);
        }

        public static DateTime GetYearFirstDate(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
    }
}
