/*
 * Loads one day of calendar items from a local server that answers both as the Exchange web
 * service and as the Graph calendar, through the Exchange plug-in's day-view loader, and checks
 * the activities that come back. The class fixture writes the items and a settings file that
 * points both service addresses at that server. It then loads the plug-in into a service container
 * that every test in the class shares. Each test builds or reads a timeline, passes it to LoadDay
 * and checks the result with AssertTheDay, so both sign-in paths must produce the same three
 * activities.
 */
extern alias PluginHost;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClientPlugins.Timelines.ExchangeCalendar;
using ExchangeCalendarServer;
using Newtonsoft.Json;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using CyveTor.Tests.Plugins;
using Xunit;

namespace CyveTor.Tests.Exchange
{
    /// <summary>The loopback stand-in for the Exchange web service and the Graph calendar, with one day's items, and the plug-in loaded against it.</summary>
    public class ExchangeStandInFixture : IAsyncLifetime
    {
        /// <summary>
        /// The one day every test loads. The items file holds one timed item on it, one crossing
        /// into the next day, one all-day item of that day, one all-day item that began the day
        /// before and one on the next day only, so both clipping and filtering are exercised.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2026, 12, 17);

        public CalendarStandInServer Server { get; private set; }

        public ServiceContainer Container { get; private set; }

        public async Task InitializeAsync()
        {
            // A fresh temporary directory holds the items, the settings and the plug-in host's
            // data.
            var dataDirectory = Directory.CreateTempSubdirectory("exchange-tests").FullName;
            var itemsPath = Path.Combine(dataDirectory, "items.json");
            File.WriteAllText(itemsPath, @"[
  { ""id"": ""1"", ""subject"": ""Standup"", ""location"": ""Room 4"", ""categories"": [""Team"", ""Daily""], ""start"": ""2026-12-17T09:00:00"", ""end"": ""2026-12-17T09:15:00"" },
  { ""id"": ""2"", ""subject"": ""Late call"", ""start"": ""2026-12-17T23:30:00"", ""end"": ""2026-12-18T00:30:00"" },
  { ""id"": ""3"", ""subject"": ""Holiday"", ""isAllDay"": true, ""start"": ""2026-12-17"", ""end"": ""2026-12-18"" },
  { ""id"": ""4"", ""subject"": ""Conference"", ""isAllDay"": true, ""start"": ""2026-12-16"", ""end"": ""2026-12-18"" },
  { ""id"": ""5"", ""subject"": ""Next day"", ""start"": ""2026-12-18T10:00:00"", ""end"": ""2026-12-18T11:00:00"" }
]");
            // The server is started with the same user name and password the credential test
            // sends. The AccessToken and ValidUntilUtc it exposes are what the timeline-file test
            // writes into its timeline.
            Server = await CalendarStandInServer.StartAsync(itemsPath, "alice", "S3cret!");
            // Written before the plug-in is loaded, so the loaded plug-in finds both addresses.
            // The Graph one goes under the key the service class publishes, and both point at this
            // server.
            File.WriteAllText(Path.Combine(dataDirectory, "settings.json"),
                $"{{ \"{Office365CalendarService.GraphAddressSettingKey}\": \"{Server.GraphAddress}\", \"ExchangeCalendar.ExchangeWebServiceAddress\": \"{Server.ExchangeWebServiceAddress}\" }}");
            Container = PluginHostFixture.Load(dataDirectory, typeof(ExchangeCalendarLoaderPlugin).Assembly);
        }

        public async Task DisposeAsync()
        {
            // Stops the server once the tests of the class have run.
            await Server.DisposeAsync();
        }
    }

    // Loading the Exchange plug-in, here and in the tag-source tests, sets its static service address: not side by side.
    [Collection("ExchangeServiceAddress")]
    public class ExchangeCalendarTests : IClassFixture<ExchangeStandInFixture>
    {
        /// <summary>
        /// xUnit creates the class fixture once and hands the same instance to every test of the
        /// class, so the server and container are shared.
        /// </summary>
        private readonly ExchangeStandInFixture _fixture;

        public ExchangeCalendarTests(ExchangeStandInFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task DayIsReadFromTheWebServiceWithUserNameAndPasswordBeforeAnyToken()
        {
            // Holds the matching user name and password plus a token that is not the server's. The
            // day can only load if the credentials are used rather than the token.
            var timeline = CreateTimeline(new Dictionary<string, object>
            {
                { ExchangeCalendarImporter.Username, "alice" },
                { ExchangeCalendarImporter.Password, _fixture.Container.GetInstance<IPE>().E("S3cret!") },
                { "AccessToken", "not the token" },
            });

            AssertTheDay(await LoadDay(timeline));
        }

        // The timeline file is read as the host reads it, in a culture that writes the day first.
        [Fact]
        public async Task DayIsReadFromTheGraphCalendarWithTheSignedInTokenOfATimelineFile()
        {
            // The timeline is written as a JSON file in its own temporary directory, so it goes
            // through the host's timeline reader instead of being built in code.
            var path = Path.Combine(Directory.CreateTempSubdirectory("exchange-timeline").FullName, "exchange.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(new
            {
                TypeName = ExchangeCalendarLoaderPluginConstants.TimelineTypeName,
                SourceTypeName = ExchangeCalendarLoaderPluginConstants.SourceTypeName,
                Properties = new { _fixture.Server.AccessToken, ValidUntilUtc = _fixture.Server.ValidUntilUtc.ToString("o"), SerializedTokenCache = new int[0] },
            }));
            // The current culture is saved and restored in the finally block, so the switch cannot
            // leak into later code on the same thread, even when an assertion fails.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AssertTheDay(await LoadDay(PluginHost::Program.ReadTimeline(_fixture.Container, path)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task TimelineWithNeitherCredentialsReportsItsError()
        {
            // With no user name, password or token, the loader hands an exception to its callback,
            // and LoadDay turns it into a faulted task. ThrowsAsync matches the exact type
            // Exception only.
            var exception = await Assert.ThrowsAsync<Exception>(() => LoadDay(CreateTimeline(new Dictionary<string, object>())));

            Assert.Equal("Exchange Calendar timeline: not found username or password or token", exception.Message);
        }

        // The day's timed items clipped to the day, in one calendar group; the all-day item of this day spans it,
        // inactive; the all-day item that began the day before is not shown.
        private static void AssertTheDay(Activity[] activities)
        {
            var day = ExchangeStandInFixture.Day;
            // Sorted by start, the all-day Holiday comes first because it begins at midnight.
            // Standup's name gains its location in parentheses and its categories comma-joined in
            // brackets. The all-day item that began the day before and the item on the next day
            // are absent.
            Assert.Equal(new[] { "Holiday", "Standup (Room 4) [Team,Daily]", "Late call" }, activities.Select(a => a.DisplayName));
            Assert.Equal(new[] { day, day.AddHours(9), day.AddHours(23.5) }, activities.Select(a => a.StartTime));
            // Late call runs from 23:30 to 00:30 but ends at midnight, because items are clipped
            // to the loaded range. Standup's 9.25 hours is 09:15.
            Assert.Equal(new[] { day.AddDays(1), day.AddHours(9.25), day.AddDays(1) }, activities.Select(a => a.EndTime));
            // Only the all-day item is inactive.
            Assert.Equal(new[] { false, true, true }, activities.Select(a => a.IsActive));
            // All three activities share one group object, so Distinct leaves exactly one.
            var group = Assert.Single(activities.Select(a => a.Group).Distinct());
            Assert.Equal("Exchange Calender", group.DisplayName);
            Assert.Equal(0x6198D3, group.Color);
        }

        /// <summary>
        /// Creates a timeline through the container's factory with the current schema version, as
        /// the host does, then copies the given properties in. A repeated key overwrites the
        /// earlier value.
        /// </summary>
        private ExchangeCalendarTimeline CreateTimeline(Dictionary<string, object> properties)
        {
            var timeline = (ExchangeCalendarTimeline)_fixture.Container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, ExchangeCalendarLoaderPluginConstants.TimelineTypeName);
            timeline.SourceTypeName = ExchangeCalendarLoaderPluginConstants.SourceTypeName;
            foreach (var property in properties)
            {
                timeline.Properties[property.Key] = property.Value;
            }

            return timeline;
        }

        /// <summary>
        /// Turns the loader's callback into a task. BeginLoad gets this single timeline with no
        /// prior state and a one-day range. The callback either faults the task with the loader's
        /// exception or completes it with this timeline's result, which is looked up by the same
        /// instance.
        /// </summary>
        private async Task<Activity[]> LoadDay(Timeline timeline)
        {
            var loader = _fixture.Container.GetInstance<SourceTypeRegistry>().DayViewLoaders[ExchangeCalendarLoaderPluginConstants.SourceTypeName];
            var completion = new TaskCompletionSource<DayViewLoadResult>();
            loader.BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, ExchangeStandInFixture.Day, ExchangeStandInFixture.Day.AddDays(1),
                (results, exception) =>
                {
                    if (exception != null)
                    {
                        completion.SetException(exception);
                    }
                    else
                    {
                        completion.SetResult(results[timeline]);
                    }
                });
            // The one-minute limit makes a callback that never comes fail the test with a timeout
            // instead of hanging. Sorting by start lets the assertions rely on order.
            return (await completion.Task.WaitAsync(TimeSpan.FromMinutes(1))).Activities.OrderBy(a => a.StartTime).ToArray();
        }
    }
}
