/*
 * Tests the web source plugin against a local HTTP server that serves a JSON timeline file,
 * guarded by a username and password. Each test instance writes the file, starts TimelineServer on
 * a free loopback port and builds timelines whose SourceAddress is a serialized URL, username and
 * password. The tests check the day view loader, the activity fetcher and the setup wizard,
 * including the errors for a wrong password and for a port with nothing listening; Dispose stops
 * the server and deletes the file.
 */
extern alias WebStandIn;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using ClientPlugins.Timelines.WebSource;
using ClientPlugins.Timelines.WebSource.Wizard;
using CommonPlugins.Core;
using CyveTor.Tests.Plugins;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Ioc;
using WebStandIn::WebTimelineServer;
using Xunit;

namespace CyveTor.Tests.WebSource
{
    public class WebSourceTests : IDisposable
    {
        /// <summary>
        /// The served file has a single activity on ServedDay, so any other day has to come back
        /// empty.
        /// </summary>
        private const string ServedTimeline = @"{ ""Color"": ""#336699"",
            ""Groups"": [ { ""GroupId"": ""p1"", ""DisplayName"": ""Project One"", ""Color"": ""#FF8800"" } ],
            ""Activities"": [ { ""DisplayName"": ""Review"", ""GroupId"": ""p1"", ""StartTime"": ""2024-05-02T09:00:00"", ""EndTime"": ""2024-05-02T10:30:00"" } ] }";

        private const string Username = "user";
        private const string Password = "S3cret!";

        private static readonly DateTime ServedDay = new DateTime(2024, 5, 2);

        private readonly string _file = Path.GetTempFileName();
        /// <summary>
        /// Field initializers run before the constructor body, so the port is known when the
        /// constructor starts the server.
        /// </summary>
        private readonly int _port = GetFreePort();
        private readonly TimelineServer _server;
        private readonly ServiceContainer _container = PluginHostFixture.Load(null, typeof(GenericGroupTimelinePlugin).Assembly, typeof(WebSourcePlugin).Assembly);
        private readonly SourceTypeRegistry _sourceTypes;

        public WebSourceTests()
        {
            File.WriteAllText(_file, ServedTimeline);
            _server = new TimelineServer(_file, _port, Username, Password);
            _sourceTypes = _container.GetInstance<SourceTypeRegistry>();
        }

        [Fact]
        public void DayViewLoaderLoadsTheServedDayAndReportsErrors()
        {
            var loader = _sourceTypes.DayViewLoaders[WebSourcePlugin.SourceTypeName];

            // A day without activities still loads without an error, giving an empty result rather
            // than null.
            var (emptyDay, noError) = Load(loader, CreateTimeline(_port), ServedDay.AddDays(1));
            Assert.Null(noError);
            Assert.Empty(emptyDay.Activities);

            // A wrong password gives a null result and an HttpRequestException whose message holds
            // the 401 status.
            var (wrongPassword, unauthorized) = Load(loader, CreateTimeline(_port, "wrong"), ServedDay);
            Assert.Null(wrongPassword);
            Assert.Contains("401 (Unauthorized)", Assert.IsType<HttpRequestException>(unauthorized).Message);

            // A second free port has no listener, so the request fails with an
            // HttpRequestException.
            var (unreachable, error) = Load(loader, CreateTimeline(GetFreePort()), ServedDay);
            Assert.Null(unreachable);
            Assert.IsType<HttpRequestException>(error);
        }

        [Fact]
        public void ActivityFetcherFindsNothingOnDaysWithoutActivities()
        {
            var fetcher = _sourceTypes.ActivityFetchers[WebSourcePlugin.SourceTypeName];
            // FromUnshiftedDateTime turns the date into the day value Enumerate takes; the range
            // below starts one day after it, so the served activity is left out.
            var day = ServedDay.FromUnshiftedDateTime();

            Assert.Empty(fetcher.Enumerate(CreateTimeline(_port), day + 1, day + 3, null, true));
        }

        [Fact]
        public void WizardTestsTheConnection()
        {
            var viewModel = (AddWebSourceTimelineViewModel)_sourceTypes.AddTimelineViewModelFactories[WebSourcePlugin.SourceTypeName]();
            // The state wraps a timeline whose address points at a port with no server, so the
            // first connection test has to fail.
            viewModel.State = new TimelineEditorWizardState(CreateTimeline(GetFreePort()));
            // Loading the view fills the wizard's fields from the timeline's stored address.
            viewModel.OnViewLoaded(false);
            Assert.True(viewModel.IsThisUser);
            Assert.Equal(Username, viewModel.Username);

            viewModel.TestConnectionCommand.Execute(null);
            Assert.False(viewModel.ConnectionSuccessful);
            Assert.IsType<HttpRequestException>(viewModel.Error.GetBaseException());

            // Only the URL changes; the username and password loaded from the address are reused
            // and match the server's.
            viewModel.Url = $"http://127.0.0.1:{_port}/timeline";
            viewModel.TestConnectionCommand.Execute(null);
            Assert.True(viewModel.ConnectionSuccessful);
        }

        private Timeline CreateTimeline(int port, string password = Password)
        {
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/Generic/Group");
            timeline.SourceTypeName = WebSourcePlugin.SourceTypeName;
            // The address goes through the plugin's own serializer, so the loader parses exactly
            // the format it expects.
            timeline.SourceAddress = _container.GetInstance<WebSourceTimelineSourceAddressSerializer>()
                .Serialize(new WebSourceTimelineSourceAddress { Url = $"http://127.0.0.1:{port}/timeline", Username = Username, Password = password });
            return timeline;
        }

        private static (DayViewLoadResult, Exception) Load(IDayViewLoader loader, Timeline timeline, DateTime day)
        {
            var completion = new TaskCompletionSource<(DayViewLoadResult, Exception)>();
            loader.BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, day, day.AddDays(1),
                (results, exception) => completion.TrySetResult((results.Values.Single(), exception)));
            // Blocks for at most 30 seconds on the callback; Values.Single() expects one entry per
            // load.
            return completion.Task.WaitAsync(TimeSpan.FromSeconds(30)).Result;
        }

        private static int GetFreePort()
        {
            // Binding port 0 lets the operating system choose a free port, which is read back
            // before the listener is stopped.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The server is stopped before the file it serves is deleted.
            _server.Dispose();
            File.Delete(_file);
        }
    }
}
