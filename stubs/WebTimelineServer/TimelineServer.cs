// Stand-in for the web server behind a custom web timeline (outside this program). It serves over loopback the
// timeline of a JSON file it is given ({ "Color": "#RRGGBB", "Activities": [...], "Groups": [...] }, the shape the
// client reads): GET <any path>?FromTime=...&ToTime=... answers the file's colour and groups, and those of its
// activities that overlap that time range. Given a user name and password, it answers 401 (Basic) a request that
// does not carry them.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using TagServices;

namespace WebTimelineServer
{
    public class TimelineServer : LoopbackServer
    {
        private readonly string _timelineFile;
        private readonly string _authorization;

        public TimelineServer(string timelineFile, int port, string username = null, string password = null)
        {
            _timelineFile = timelineFile;
            _authorization = username == null ? null : "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));
            Start(port);
        }

        protected override string Answer(HttpListenerContext context)
        {
            if (_authorization != null && context.Request.Headers["Authorization"] != _authorization)
            {
                context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                context.Response.AddHeader("WWW-Authenticate", "Basic");
                return "";
            }

            try
            {
                var body = GetTimeline(ParseTime(context.Request, "FromTime"), ParseTime(context.Request, "ToTime"));
                context.Response.ContentType = "application/json";
                return body;
            }
            catch (FormatException exception)
            {
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                return exception.Message;
            }
        }

        private static DateTime ParseTime(HttpListenerRequest request, string name)
        {
            var value = request.QueryString[name] ?? throw new FormatException($"{name} is missing.");
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified);
        }

        private string GetTimeline(DateTime fromTime, DateTime toTime)
        {
            var timeline = JsonNode.Parse(File.ReadAllText(_timelineFile)).AsObject();
            if (timeline["Activities"] is JsonArray activities)
            {
                timeline["Activities"] = new JsonArray(activities
                    .Where(a => a["StartTime"].GetValue<DateTime>() < toTime && a["EndTime"].GetValue<DateTime>() > fromTime)
                    .Select(a => a.DeepClone())
                    .ToArray());
            }

            return timeline.ToJsonString();
        }
    }
}
