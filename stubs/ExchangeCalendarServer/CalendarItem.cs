// Loopback stand-in for the Microsoft Graph calendar and the Exchange web service: one calendar item of the JSON file
// that the stand-in answers from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace ExchangeCalendarServer
{
    /// <summary>
    /// A calendar item: a timed item has times (with an offset, else local), an all-day item has dates (its end is the
    /// day after its last). Start and End are UTC instants; an all-day item spans its local days.
    /// </summary>
    public class CalendarItem
    {
        public string Id { get; private set; }

        public string Subject { get; private set; }

        public string Location { get; private set; }

        public string[] Categories { get; private set; }

        public bool IsAllDay { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        public DateTime Start => IsAllDay ? StartDate.ToUniversalTime() : StartDate;

        public DateTime End => IsAllDay ? EndDate.ToUniversalTime() : EndDate;

        /// <summary>The items of the file that overlap the range, by start.</summary>
        public static List<CalendarItem> Read(string path, DateTime fromUtc, DateTime toUtc)
        {
            return JsonNode.Parse(File.ReadAllText(path)).AsArray().Select(Parse)
                .Where(i => i.Start < toUtc && i.End > fromUtc)
                .OrderBy(i => i.Start)
                .ToList();
        }

        private static CalendarItem Parse(JsonNode item)
        {
            var isAllDay = (bool?)item["isAllDay"] ?? false;
            return new CalendarItem
            {
                Id = (string)item["id"],
                Subject = (string)item["subject"],
                Location = (string)item["location"] ?? "",
                Categories = item["categories"]?.AsArray().Select(c => (string)c).ToArray() ?? new string[0],
                IsAllDay = isAllDay,
                StartDate = ParseTime((string)item["start"], isAllDay),
                EndDate = ParseTime((string)item["end"], isAllDay),
            };
        }

        private static DateTime ParseTime(string text, bool isAllDay)
        {
            return isAllDay
                ? DateTime.SpecifyKind(DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTimeKind.Local)
                : DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal).UtcDateTime;
        }
    }
}
