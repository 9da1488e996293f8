using System;
using System.Globalization;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// When a document was written, in UTC ticks; stored as 16 hexadecimal digits, so that its text sorts as it does.
    /// </summary>
    public struct DocumentTimestamp
    {
        public DocumentTimestamp(long utcTicks)
        {
            UtcTicks = utcTicks;
        }

        public long UtcTicks { get; }

        public bool IsEmpty => UtcTicks == 0;

        public override string ToString() => UtcTicks.ToString("x16", CultureInfo.InvariantCulture);

        public static implicit operator string(DocumentTimestamp timestamp) => timestamp.IsEmpty ? null : timestamp.ToString();

        public static implicit operator DateTime(DocumentTimestamp timestamp) => new DateTime(timestamp.UtcTicks, DateTimeKind.Utc);
    }
}
