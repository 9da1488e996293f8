/*
 * Produces write timestamps that strictly increase across all threads of the process, and converts
 * timestamps to and from hex text, DateTime and an unsigned number.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Shared.Storage.DocumentDb
{
    public static class TimestampHelper
    {
        /// <summary>
        /// The last ticks handed out; it is shared by every caller and changed only by
        /// compare-and-swap.
        /// </summary>
        private static long _lastTicks;

        /// <summary>The timestamp of a write now; each is later than the one before.</summary>
        public static DocumentTimestamp Next()
        {
            while (true)
            {
                var last = Interlocked.Read(ref _lastTicks);
                // If two calls land on the same clock tick T, the first gets T and the second gets
                // T+1. The result also keeps rising when the clock moves backwards.
                var next = Math.Max(DateTime.UtcNow.Ticks, last + 1);
                // When another thread changed the value since it was read, the loop reads it again
                // and retries.
                if (Interlocked.CompareExchange(ref _lastTicks, next, last) == last)
                {
                    return new DocumentTimestamp(next);
                }
            }
        }

        public static DocumentTimestamp ToTimestamp(string timestamp)
        {
            // Reverses DocumentTimestamp.ToString by parsing the hex digits; null or empty text
            // gives the default timestamp, for which IsEmpty is true.
            return string.IsNullOrEmpty(timestamp) ? default : new DocumentTimestamp(long.Parse(timestamp, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        public static DocumentTimestamp ToTimestamp(DateTime utcTime)
        {
            return new DocumentTimestamp(utcTime.Ticks);
        }

        public static ulong ToUnsignedUtc(DocumentTimestamp timestamp)
        {
            return (ulong)timestamp.UtcTicks;
        }
    }
}
