/*
 * Runs the Google Calendar plug-in against a local calendar API server fed from a JSON file, and
 * checks three things: the day loader, the importer's event query with a shifted day start, and
 * the search fetcher. Each test calls Load with its own settings. Load writes the calendars file,
 * starts the server on a free port, writes settings holding the server's address, stores a sign-in
 * token for the timeline key and loads the plug-in. CreateTimeline then builds a timeline with
 * that key that shows two of the three calendars. Dispose stops the server and removes the data
 * directory after each test.
 */
extern alias GoogleStandIn;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ClientPlugins.Timelines.GoogleCalendar;
using GoogleStandIn::GoogleCalendarApi;
using Newtonsoft.Json.Linq;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using CyveTor.Tests.Plugins;
using Xunit;

namespace CyveTor.Tests.GoogleCalendar
{
    public class GoogleCalendarTests : IDisposable
    {
        private static readonly DateTime Day = new DateTime(2024, 5, 6);
        /// <summary>
        /// xUnit constructs the class anew for each test, so each test gets its own directory.
        /// </summary>
        private readonly string _dataDirectory = Directory.CreateTempSubdirectory("google").FullName;
        /// <summary>
        /// Set by Load. It stays null if a test never loads, hence the null check in Dispose.
        /// </summary>
        private CalendarApiServer _server;

        public void Dispose()
        {
            _server?.Dispose();
            Directory.Delete(_dataDirectory, true);
        }

        [Fact]
        public async Task DayShowsTheEventsOfTheChosenCalendarsInOneGroupPerCalendar()
        {
            var container = Load(new JObject());
            var loader = container.GetInstance<SourceTypeRegistry>().DayViewLoaders[GoogleCalendarLoaderPlugin.SourceTypeName];
            var completion = new TaskCompletionSource<DayViewLoadResult>();
            // The callback completes the task with the single timeline's result or faults it. The
            // discard drops the bool that TrySet returns.
            loader.BeginLoad(new Dictionary<Timeline, object> { { CreateTimeline(container), null } }, Day, Day.AddDays(1),
                (results, exception) => _ = exception == null ? completion.TrySetResult(results.Values.Single()) : completion.TrySetException(exception));
            // Ordered by start and then by name, because the two all-day items share a start.
            var activities = (await completion.Task).Activities.OrderBy(a => a.StartTime).ThenBy(a => a.DisplayName).ToArray();

            // Only the work and family calendars are chosen, so no holiday item appears. Late
            // deploy, 23:00 to 01:00, is cut at the day's end. An all-day event's end date is the
            // first day not covered, so the trip ending on this day and the party starting the
            // next are left out, while the conference spanning several days covers this one and is
            // shown.
            Assert.Equal(new[]
            {
                "05-06 00:00 05-07 00:00 Birthday [Family] inactive",
                "05-06 00:00 05-07 00:00 Conference [Work] inactive",
                "05-06 09:00 05-06 09:15 Stand-up (Room 4) [Work]",
                "05-06 17:00 05-06 17:45 Dentist [Family]",
                "05-06 23:00 05-07 00:00 Late deploy [Work]"
            }, activities.Select(Describe));
            // Stand-up and Late deploy, both on the work calendar, share one group object.
            Assert.Same(activities[2].Group, activities[4].Group);
            // Group colors come from the palette entries named by each calendar's colorId (ac725e
            // for work, 16a765 for family), not from the calendars' black backgroundColor.
            Assert.Equal(new[] { 0xAC725E, 0x16A765 }, activities.Select(a => a.Group.Color).Distinct().OrderByDescending(c => c));
            // AdditionalData carries the event's description, which the Event helper sets to
            // daily.
            Assert.Equal("daily", activities[2].AdditionalData);
        }

        [Fact]
        public void AnAllDayEventIsShownOnlyOnTheDaysItCoversWithTheDayStartShift()
        {
            // With the day start shifted to 04:00, the window runs from 04:00 to 04:00 the next
            // day. Each all-day event covering the day fills that whole window. The party, which
            // starts the next day, overlaps the window's last four hours but must not appear.
            var container = Load(new JObject { ["ShiftDayEnabled"] = true, ["DayStartShift"] = "04:00:00" });
            var timeline = CreateTimeline(container);
            var entities = container.GetInstance<ITimelineEntityFactory>();
            var from = Day.AddHours(4);

            // Calls the importer directly, without the loader, with factories that create groups
            // and activities bound to the timeline.
            var activities = container.GetInstance<GoogleCalendarImporter>().GetEvents(timeline.TimelineKey, () => entities.Create<Group>(timeline),
                () => entities.Create<Activity>(timeline), timeline.CalendarsToShow, from, from.AddDays(1));

            Assert.Equal(new[] { "05-06 04:00 05-07 04:00 Birthday [Family] inactive", "05-06 04:00 05-07 04:00 Conference [Work] inactive" },
                activities.Where(a => !a.IsActive).Select(Describe).OrderBy(d => d));
        }

        [Fact]
        public void SearchFetchesEachDayLatestFirst()
        {
            var container = Load(new JObject());
            var fetcher = container.GetInstance<SourceTypeRegistry>().ActivityFetchers[GoogleCalendarLoaderPlugin.SourceTypeName];

            // Keeping only active items drops the all-day ones, leaving the timed items of both
            // days.
            var activities = fetcher.Enumerate(CreateTimeline(container), 739011, 739012, null, true).Where(a => a.IsActive).Select(Describe);

            // Newest first across both days: the next day's breakfast, then Late deploy split at
            // midnight into two parts, one on each day, then the test day's items.
            Assert.Equal(new[] { "05-07 08:00 05-07 09:00 Breakfast [Family]", "05-07 00:00 05-07 01:00 Late deploy [Work]", "05-06 23:00 05-07 00:00 Late deploy [Work]", "05-06 17:00 05-06 17:45 Dentist [Family]", "05-06 09:00 05-06 09:15 Stand-up (Room 4) [Work]" },
                activities);
        }

        private ServiceContainer Load(JObject settings)
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once so the calendar server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var calendarsFile = Path.Combine(_dataDirectory, "calendars.json");
            // Three calendars using palette color ids 1 to 3, with work and family holding timed
            // and all-day events around the test day. The holidays calendar is not among the
            // timeline's chosen calendars, so none of its events may appear.
            File.WriteAllText(calendarsFile, new JObject
            {
                ["colors"] = new JObject { ["1"] = new JObject { ["background"] = "#ac725e" }, ["2"] = new JObject { ["background"] = "#16a765" }, ["3"] = new JObject { ["background"] = "#4986e7" } },
                ["calendars"] = new JArray(
                    Calendar("work@example.org", "Work", "1", Event("w1", "Stand-up", "Room 4", At(6, 9), At(6, 9, 15)), Event("w2", "Late deploy", "", At(6, 23), At(7, 1)),
                        AllDay("w3", "Conference", 5, 8)),
                    Calendar("family@example.org", "Family", "2", AllDay("f1", "Birthday", 6, 7), AllDay("f2", "Trip", 3, 6), AllDay("f3", "Party", 7, 8),
                        Event("f4", "Dentist", null, At(6, 17), At(6, 17, 45)), Event("f5", "Breakfast", null, At(7, 8), At(7, 9))),
                    Calendar("holidays@example.org", "Holidays", "3", AllDay("h1", "Bank holiday", 6, 7), Event("h2", "Parade", null, At(6, 10), At(6, 11))))
            }.ToString());
            _server = new CalendarApiServer(calendarsFile, port);

            // The API address is added to the test's own settings before they are written, so the
            // plug-in calls the local server.
            settings[GoogleCalendarService.ApiAddressSettingKey] = _server.BaseUri;
            File.WriteAllText(Path.Combine(_dataDirectory, "settings.json"), settings.ToString());
            // The token is stored under the plug-in's folder, named after its assembly, for the
            // key timeline-1, which is the key CreateTimeline gives the timeline.
            SignIn.StoreTokenAsync(Path.Combine(_dataDirectory, "Plugins", typeof(GoogleCalendarService).Assembly.GetName().Name), "timeline-1").Wait();
            return PluginHostFixture.Load(_dataDirectory, typeof(GoogleCalendarService).Assembly);
        }

        private static GoogleCalendarTimeline CreateTimeline(ServiceContainer container)
        {
            var timeline = (GoogleCalendarTimeline)container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, GoogleCalendarLoaderPlugin.TimelineTypeName);
            timeline.TimelineKey = "timeline-1";
            timeline.SourceTypeName = GoogleCalendarLoaderPlugin.SourceTypeName;
            // The holidays calendar is not listed, so its events must not load.
            timeline.CalendarsToShow = new[] { "work@example.org", "family@example.org" };
            return timeline;
        }

        private static string Describe(Activity activity)
        {
            // Formats start and end as month-day and time, then the name, the group name in
            // brackets and an inactive marker, so one string checks all of them at once.
            return $"{activity.StartTime:MM-dd HH:mm} {activity.EndTime:MM-dd HH:mm} {activity.DisplayName} [{activity.Group.DisplayName}]{(activity.IsActive ? "" : " inactive")}";
        }

        private static JObject Calendar(string id, string summary, string colorId, params JObject[] events)
        {
            // Every calendar gets a black backgroundColor, so a group color that matches the
            // palette shows that colorId was used.
            return new JObject { ["id"] = id, ["summary"] = summary, ["colorId"] = colorId, ["backgroundColor"] = "#000000", ["events"] = new JArray(events) };
        }

        private static JObject Event(string id, string summary, string location, string start, string end)
        {
            // Every timed event gets the description daily. An empty or null location leaves the
            // name bare, while Stand-up's Room 4 is added in parentheses.
            return new JObject { ["id"] = id, ["summary"] = summary, ["location"] = location, ["description"] = "daily", ["start"] = new JObject { ["dateTime"] = start }, ["end"] = new JObject { ["dateTime"] = end } };
        }

        private static JObject AllDay(string id, string summary, int startDay, int endDay)
        {
            // Date-only start and end; the end is the first day not covered, so a start of 6 and
            // an end of 7 covers day 6 alone.
            return new JObject { ["id"] = id, ["summary"] = summary, ["start"] = new JObject { ["date"] = $"2024-05-{startDay:00}" }, ["end"] = new JObject { ["date"] = $"2024-05-{endDay:00}" } };
        }

        private static string At(int day, int hour, int minute = 0)
        {
            // Times are built in local time and written with their UTC offset, so the expected
            // local times hold whatever the machine's time zone.
            return new DateTimeOffset(new DateTime(2024, 5, day, hour, minute, 0, DateTimeKind.Local)).ToString("yyyy-MM-ddTHH:mm:sszzz");
        }
    }
}
