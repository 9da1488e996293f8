extern alias PluginHost;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Synchronization;
using CyveTor.Tests.Plugins;
using Newtonsoft.Json;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Plugins.Timelines.Tags;
using Oblatix.CyveTor.Common.Servers.ServerTags;
using Oblatix.CyveTor.Common.TagSources;
using Oblatix.CyveTor.Common.TagSources.LocalTagTimeline;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Ioc;
using TagServices;
using Xunit;

namespace CyveTor.Tests.TagSources
{
    /// <summary>
    /// Test classes in the "ExchangeServiceAddress" collection are not run in parallel with each
    /// other.
    /// </summary>
    [Collection("ExchangeServiceAddress")]
    public class TagSourcesTests : IDisposable
    {
        private static readonly Assembly LocalAssembly = typeof(LocalTagTimelinePlugin).Assembly;
        private static readonly Assembly ServerAssembly = typeof(ServerTagsPlugin).Assembly;
        /// <summary>
        /// The static field loads the host's listed plug-in assemblies by name once, and every
        /// container in the class uses the same list.
        /// </summary>
        private static readonly Assembly[] HostAssemblies = PluginHost::Program.PluginAssemblies.Select(name => Assembly.Load(new AssemblyName(name))).ToArray();

        /// <summary>
        /// xUnit makes a new instance for each fact, so each fact gets its own temp directory and
        /// port.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("tagsources").FullName;
        private readonly string _tagsFile;
        private readonly int _port = FreePort();
        /// <summary>
        /// The field is set only by Serve, so Dispose has to allow null for a fact that never
        /// serves.
        /// </summary>
        private LoopbackServer _standIn;

        public TagSourcesTests()
        {
            _tagsFile = Path.Combine(_directory, "tags.json");
        }

        public void Dispose()
        {
            _standIn?.Dispose();
        }

        [Fact]
        public async Task LocalTagTimelineIsRefreshedOnlyWhenTheTagTimelineTimestampChanges()
        {
            // The third tag matches the first except for case. The expected cache keeps only the
            // first two tags.
            Serve(new TaggingService(_tagsFile), "[{\"TagCombination\":[\"Acme\",\"Design\",\"acme\"],\"Notes\":\"logo\"}]");
            var settings = "{\"TaggingServiceAddress\":\"http://127.0.0.1:" + _port + "/\"}";

            // The local instance is expected to be named "Local Tag Timeline" and not to be an
            // approved tag source.
            var (container, instance) = await StartAsync(settings, LocalAssembly);
            Assert.Equal(("Local Tag Timeline", false), (instance.Name, instance.IsApprovedTagSource));
            var cached = Cache(container, instance);
            Assert.Equal(new[] { "Acme", "Design" }, cached.Items.Single().Tags);
            Assert.Equal("logo", cached.Items.Single().Notes);

            (container, instance) = await StartAsync(settings, LocalAssembly);
            var kept = Cache(container, instance);
            await instance.TagSource.TagSource.RefreshAsync(instance.Id);
            // The served tags are unchanged, so a further refresh is expected to keep the very
            // same cache entry object, with the first container's timestamp.
            Assert.Same(kept, Cache(container, instance));
            Assert.Equal(cached.Timestamp, kept.Timestamp);

            File.WriteAllText(_tagsFile, "[{\"TagCombination\":[\"Hooli\"]}]");
            await instance.TagSource.TagSource.RefreshAsync(instance.Id);
            Assert.Equal("Hooli", Cache(container, instance).Items.Single().Tags.Single());
        }

        [Fact]
        public async Task ServerTagsAreReadAgainOnlyWhenTheServerHasANewETag()
        {
            // Two rows are served; the third tag of the first row matches the second except for
            // case and is expected to be dropped.
            Serve(new ProjectServer(_tagsFile), "[[\"Acme\",\"Review\",\"REVIEW\"],[\"Globex\"]]");
            var url = "http://127.0.0.1:" + _port + "/";

            var (container, instance) = await StartAsync(ServerSettings(url), ServerAssembly);
            // A server instance is expected to be named after its URL and to be approved.
            Assert.Equal((url, true), (instance.Name, instance.IsApprovedTagSource));
            var cached = Cache(container, instance);
            Assert.Equal(new[] { "Acme|Review", "Globex" }, cached.Items.Select(i => string.Join("|", i.Tags)));

            await instance.TagSource.TagSource.RefreshAsync(instance.Id);
            // With nothing changed on the server, a refresh must leave the same entry object in
            // the cache.
            Assert.Same(cached, Cache(container, instance));

            File.WriteAllText(_tagsFile, "[[\"Initech\"]]");
            await instance.TagSource.TagSource.RefreshAsync(instance.Id);
            // Once the served tags change, the entry gets a new timestamp and the new tags.
            Assert.NotEqual(cached.Timestamp, Cache(container, instance).Timestamp);
            Assert.Equal("Initech", Cache(container, instance).Items.Single().Tags.Single());
        }

        [Fact]
        public async Task UpdaterAddsRenamesAndRemovesTheServerInstanceAsTheSettingsChange()
        {
            Serve(new ProjectServer(_tagsFile), "[[\"Acme\"]]");
            // The URL is kept without a trailing slash, while the first settings use it with one,
            // so the later rename changes only that slash.
            var url = "http://127.0.0.1:" + _port;

            var (container, instance) = await StartAsync(ServerSettings(url + "/"), ServerAssembly);
            var changes = 0;
            // The handler adds 1 only for a change from the slashed URL to the bare one and 100
            // for any other change. A later total of 1 therefore proves exactly one event, of that
            // kind.
            container.GetInstance<IEventHub>().Subscribe<ServerTagSourceServerBeforeChangeEvent>(e => changes += e.OldServerName == url + "/" && e.NewServerName == url ? 1 : 100);
            var service = container.GetInstance<TagSourceService>();

            // Setting an unrelated key must keep the same instance object and raise no event.
            await SetAsync(container, "Unrelated", 1);
            Assert.Same(instance, service.GetTagSourceInstances().Single(i => i.TagSource.TagSource.GetType().Assembly == ServerAssembly));
            Assert.Equal(0, changes);

            // The same server Id with a new URL and a refresh interval of 60 keeps the instance Id
            // but renames it and updates its settings.
            await SetAsync(container, SettingsServerExtensions.ServerKey, new SettingsServer { Id = "srv", Url = url, TagRefreshInterval = 60 });
            var renamed = service.GetTagSourceInstances().Single(i => i.TagSource.TagSource.GetType().Assembly == ServerAssembly);
            Assert.Equal((instance.Id, url, "srv", 60), (renamed.Id, renamed.Name, ((ServerTagSourceSettings)renamed.Settings).ServerId, ((ServerTagSourceSettings)renamed.Settings).TagRefreshInterval));
            Assert.Equal(1, changes);

            // A server with a new Id is expected to update ServerId on the existing server
            // instance.
            await SetAsync(container, SettingsServerExtensions.ServerKey, new SettingsServer { Id = "srv-2", Url = url });
            Assert.Equal("srv-2", ((ServerTagSourceSettings)service.GetTagSourceInstances().Single(i => i.TagSource.TagSource.GetType().Assembly == ServerAssembly).Settings).ServerId);

            // Clearing the server setting must leave only the local instance, remove the old
            // instance's cache entry and take the server Id out of the service's file. The check
            // for "srv" also covers "srv-2".
            await SetAsync(container, SettingsServerExtensions.ServerKey, null);
            Assert.Equal("Local Tag Timeline", service.GetTagSourceInstances().Single().Name);
            Assert.Null(container.GetInstance<TagSourceCache>().Get(instance.Id));
            Assert.DoesNotContain("srv", File.ReadAllText(Path.Combine(_directory, TagSourceService.FileName)));
        }

        [Fact]
        public void NoServerInstanceIsMadeWhenNoServerIsSet()
        {
            // No settings file is written, so no server is configured.
            var container = PluginHostFixture.Load(_directory, HostAssemblies);
            container.GetInstance<TagSourceService>().Start(HostAssemblies);
            // Both tag-source types are expected to be registered, even though only the local one
            // gets an instance.
            Assert.Equal(new[] { "CyveTor.TagSource.LocalTagTimeline", "CyveTor.TagSource.ServerTags" }, container.GetInstance<TagSourceService>().GetTagSources().Select(t => t.ServiceInfo.Id).OrderBy(id => id));
            Assert.Equal("Local Tag Timeline", container.GetInstance<TagSourceService>().GetTagSourceInstances().Single().Name);
        }

        private void Serve(LoopbackServer standIn, string tags)
        {
            File.WriteAllText(_tagsFile, tags);
            _standIn = standIn;
            _standIn.Start(_port);
        }

        private async Task<(ServiceContainer, TagSourceInstance)> StartAsync(string settings, Assembly assembly)
        {
            // The settings file must exist before Load, which builds the container's global
            // settings for this directory.
            File.WriteAllText(Path.Combine(_directory, GlobalAppSettings.SettingsFileName), settings);
            var container = PluginHostFixture.Load(_directory, HostAssemblies);
            var service = container.GetInstance<TagSourceService>();
            service.Start(HostAssemblies);
            // The instance is chosen by the assembly of its tag source's type. Single throws
            // unless exactly one instance comes from that assembly.
            var instance = service.GetTagSourceInstances().Single(i => i.TagSource.TagSource.GetType().Assembly == assembly);
            await instance.TagSource.TagSource.RefreshAsync(instance.Id);
            return (container, instance);
        }

        private static TagSourceCacheEntry Cache(ServiceContainer container, TagSourceInstance instance)
        {
            // Returns null when the instance has no cache entry, as the fact that removes the
            // server expects.
            return container.GetInstance<TagSourceCache>().Get(instance.Id);
        }

        private static string ServerSettings(string url)
        {
            // The settings JSON holds only MasterServer, with no refresh interval set.
            return JsonConvert.SerializeObject(new { MasterServer = new SettingsServer { Id = "srv", Url = url } });
        }

        private static async Task SetAsync(ServiceContainer container, string key, object value)
        {
            // The updater is opened with a 5-second timeout and disposed when the method ends. The
            // facts check the service right after this returns, so they rely on the save having
            // reached it by then.
            using var updater = await container.GetInstance<GlobalAppSettings>().BeginUpdateAsync(TimeSpan.FromSeconds(5));
            updater.Set(key, value);
            await updater.SaveAsync(CancellationToken.None);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
