// Stand-in for the web server behind a custom web timeline (outside this program). It serves over loopback the
// timeline of a JSON file it is given ({ "Color": "#RRGGBB", "Activities": [...], "Groups": [...] }, the shape the
// client reads): GET <any path>?FromTime=...&ToTime=... answers the file's colour and groups, and those of its
// activities that overlap that time range. It asks for no sign-in.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml;

namespace WebTimelineServer
{
    public class TimelineServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _timelineFile;

        public TimelineServer(string timelineFile, int port)
        {
            _timelineFile = timelineFile;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    string body;
                    try
                    {
                        body = GetTimeline(ParseTime(context.Request, "FromTime"), ParseTime(context.Request, "ToTime"));
                        response.ContentType = "application/json";
                    }
                    catch (FormatException exception)
                    {
                        response.StatusCode = (int)HttpStatusCode.BadRequest;
                        body = exception.Message;
                    }

                    var bytes = Encoding.UTF8.GetBytes(body);
                    await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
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

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
