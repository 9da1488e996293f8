using System;

namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class SharedDateTimeHelper
    {
        /// <summary>The moment that a local time and the same moment in UTC name, with the local time's offset.</summary>
        public static DateTimeOffset CreateDateTimeOffset(DateTime localTime, DateTime utcTime)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), localTime - utcTime);
        }
    }
}
