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
    // Translating a served activity reaches WPF (TimelineDtoTranslator.ToColor names System.Windows.Media.Colors),
    // which does not load here: those cases check that the job stops there.
    public class WebSourceTests : IDisposable
    {
        private const string ServedTimeline = @"{ ""Color"": ""#336699"",
            ""Groups"": [ { ""GroupId"": ""p1"", ""DisplayName"": ""Project One"", ""Color"": ""#FF8800"" } ],
            ""Activities"": [ { ""DisplayName"": ""Review"", ""GroupId"": ""p1"", ""StartTime"": ""2024-05-02T09:00:00"", ""EndTime"": ""2024-05-02T10:30:00"" } ] }";

        private static readonly DateTime ServedDay = new DateTime(2024, 5, 2);

        private readonly string _file = Path.GetTempFileName();
        private readonly int _port = GetFreePort();
        private readonly TimelineServer _server;
        private readonly ServiceContainer _container = PluginHostFixture.Load(null, typeof(GenericGroupTimelinePlugin).Assembly, typeof(WebSourcePlugin).Assembly);
        private readonly SourceTypeRegistry _sourceTypes;

        public WebSourceTests()
        {
            File.WriteAllText(_file, ServedTimeline);
            _server = new TimelineServer(_file, _port);
            _sourceTypes = _container.GetInstance<SourceTypeRegistry>();
        }

        [Fact]
        public void DayViewLoaderLoadsTheServedDayAndReportsErrors()
        {
            var loader = _sourceTypes.DayViewLoaders[WebSourcePlugin.SourceTypeName];

            var (emptyDay, noError) = Load(loader, CreateTimeline(_port), ServedDay.AddDays(1));
            Assert.Null(noError);
            Assert.Empty(emptyDay.Activities);

            var (_, wpfMissing) = Load(loader, CreateTimeline(_port), ServedDay);
            Assert.Contains("PresentationCore", Assert.IsType<FileNotFoundException>(wpfMissing).Message);

            var (unreachable, error) = Load(loader, CreateTimeline(GetFreePort()), ServedDay);
            Assert.Null(unreachable);
            Assert.IsType<HttpRequestException>(error);
        }

        [Fact]
        public void ActivityFetcherWalksTheDaysBackToTheServedDay()
        {
            var fetcher = _sourceTypes.ActivityFetchers[WebSourcePlugin.SourceTypeName];
            var day = ServedDay.FromUnshiftedDateTime();

            Assert.Empty(fetcher.Enumerate(CreateTimeline(_port), day + 1, day + 3, null, true));
            using (var activities = fetcher.Enumerate(CreateTimeline(_port), day, day + 3, null, true).GetEnumerator())
            {
                Assert.Contains("PresentationCore", Assert.Throws<FileNotFoundException>(() => activities.MoveNext()).Message);
            }
        }

        [Fact]
        public void WizardTestsTheConnectionAndStopsAtWpfOnNext()
        {
            var viewModel = (AddWebSourceTimelineViewModel)_sourceTypes.AddTimelineViewModelFactories[WebSourcePlugin.SourceTypeName]();
            viewModel.State = new TimelineEditorWizardState(CreateTimeline(GetFreePort(), "user"));
            viewModel.OnViewLoaded(false);
            Assert.True(viewModel.IsThisUser);
            Assert.Equal("user", viewModel.Username);

            viewModel.TestConnectionCommand.Execute(null);
            Assert.False(viewModel.ConnectionSuccessful);
            Assert.IsType<HttpRequestException>(viewModel.Error.GetBaseException());

            viewModel.Url = $"http://127.0.0.1:{_port}/timeline";
            viewModel.TestConnectionCommand.Execute(null);
            Assert.True(viewModel.ConnectionSuccessful);

            var next = Assert.ThrowsAny<Exception>(() => viewModel.CanMoveToNextPage().Wait());
            Assert.Contains("PresentationFramework", next.GetBaseException().Message);
        }

        private Timeline CreateTimeline(int port, string username = null)
        {
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/Generic/Group");
            timeline.SourceTypeName = WebSourcePlugin.SourceTypeName;
            timeline.SourceAddress = _container.GetInstance<WebSourceTimelineSourceAddressSerializer>()
                .Serialize(new WebSourceTimelineSourceAddress { Url = $"http://127.0.0.1:{port}/timeline", Username = username, Password = username });
            return timeline;
        }

        private static (DayViewLoadResult, Exception) Load(IDayViewLoader loader, Timeline timeline, DateTime day)
        {
            var completion = new TaskCompletionSource<(DayViewLoadResult, Exception)>();
            loader.BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, day, day.AddDays(1),
                (results, exception) => completion.TrySetResult((results.Values.Single(), exception)));
            return completion.Task.WaitAsync(TimeSpan.FromSeconds(30)).Result;
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_file);
        }
    }
}
