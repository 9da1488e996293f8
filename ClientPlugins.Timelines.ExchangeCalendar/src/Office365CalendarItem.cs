using System;
using System.Collections.Generic;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    /// <summary>
    /// An event of the Microsoft Graph calendar view, as its JSON names it.
    /// </summary>
    public class Office365CalendarItem
    {
        public string id { get; set; }

        public string subject { get; set; }

        public Office365Location location { get; set; }

        public List<string> categories { get; set; }

        public bool isAllDay { get; set; }

        public Office365DateTimeTimeZone start { get; set; }

        public Office365DateTimeTimeZone end { get; set; }

        public class Office365Location
        {
            public string displayName { get; set; }
        }

        /// <summary>A time of day as Graph gives it: UTC unless a time zone is asked for.</summary>
        public class Office365DateTimeTimeZone
        {
            public DateTime dateTime { get; set; }

            public string timeZone { get; set; }
        }
    }
}
