// Stand-in for Google's Calendar API server (v3), on the loopback address: it serves the calendar list, the colours
// and each calendar's events, filtered by the requested time range, of a JSON file it is given:
// { "colors": { "<colorId>": { "background": "#RRGGBB", "foreground": "#RRGGBB" } },
//   "calendars": [ { "id", "summary", "description", "colorId", "backgroundColor", "events": [ <Calendar API events> ] } ] }
// An all-day event's dates ("date") are days of this machine's time zone.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TagServices;

namespace GoogleCalendarApi
{
    public class CalendarApiServer : LoopbackServer
    {
        private const string BasePath = "/calendar/v3/";

        private readonly JObject _data;

        public CalendarApiServer(string dataFile, int port)
        {
            using (var reader = new JsonTextReader(File.OpenText(dataFile)) { DateParseHandling = DateParseHandling.None })
            {
                _data = JObject.Load(reader);
            }

            BaseUri = $"http://127.0.0.1:{port}{BasePath}";
            Start(port);
        }

        /// <summary>The address to give the client library.</summary>
        public string BaseUri { get; }

        protected override string Answer(HttpListenerContext context)
        {
            var answer = Answer(context.Request);
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "application/json; charset=UTF-8";
            return (answer ?? new JObject { ["error"] = new JObject { ["code"] = 404, ["message"] = "Not Found" } }).ToString(Formatting.None);
        }

        private JObject Answer(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod != "GET" || !path.StartsWith(BasePath))
            {
                return null;
            }

            var segments = path.Substring(BasePath.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
            var calendars = (JArray)_data["calendars"];
            if (segments.SequenceEqual(new[] { "users", "me", "calendarList" }))
            {
                return new JObject
                {
                    ["kind"] = "calendar#calendarList",
                    ["items"] = new JArray(calendars.Select(c => new JObject(((JObject)c).Properties().Where(p => p.Name != "events")) { ["kind"] = "calendar#calendarListEntry" }))
                };
            }

            if (segments.SequenceEqual(new[] { "colors" }))
            {
                return new JObject { ["kind"] = "calendar#colors", ["calendar"] = _data["colors"], ["event"] = new JObject() };
            }

            var calendar = segments.Length == 3 && segments[0] == "calendars" && segments[2] == "events"
                ? calendars.FirstOrDefault(c => (string)c["id"] == segments[1])
                : null;
            if (calendar == null)
            {
                return null;
            }

            var timeMin = ParseTime(request.QueryString["timeMin"]) ?? DateTimeOffset.MinValue;
            var timeMax = ParseTime(request.QueryString["timeMax"]) ?? DateTimeOffset.MaxValue;
            return new JObject
            {
                ["kind"] = "calendar#events",
                ["summary"] = calendar["summary"],
                ["items"] = new JArray(calendar["events"].Where(e => GetTime(e["start"]) < timeMax && GetTime(e["end"]) > timeMin))
            };
        }

        private static DateTimeOffset GetTime(JToken eventDateTime)
        {
            return ParseTime((string)eventDateTime["dateTime"] ?? (string)eventDateTime["date"]).Value;
        }

        /// <summary>An RFC 3339 time or a date; without an offset, this machine's local time.</summary>
        private static DateTimeOffset? ParseTime(string text)
        {
            return text == null ? (DateTimeOffset?)null : DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        }
    }
}
