/*
 * Keeps one server's tags in the tag source cache. Update reads the server and the pause flag from
 * settings snapshots, then requests tag combinations, sending the last stored ETag. It flattens
 * each combination into single tags, writes them to the cache under this instance's id and reports
 * the result through a ServerTagCacheUpdatedEvent. UpdateSettings swaps in new settings and resets
 * the refresh interval.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Common.Plugins.Timelines.Tags;
using Oblatix.CyveTor.Common.ServerHttp;
using Oblatix.CyveTor.Common.TagSources;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Tags;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Common.Messaging;
using System.Threading;

namespace Oblatix.CyveTor.Common.Servers.ServerTags
{
    public class ServerTagSourceInstance: BasicTagSourceInstance
    {
        private ServerTagSourceSettings _settings;
        private readonly GlobalAppSettings _globalAppSettings;
        private readonly MessageClient _messageClient;
        private readonly IEventHub _eventHub;
        /// <summary>
        /// ETag of the data last written to the cache; it is sent with each request.
        /// </summary>
        private string _cacheTimestamp;

        public ServerTagSourceInstance(ServerTagSourceSettings settings, string cacheTimestamp, GlobalAppSettings globalAppSettings, MessageClient messageClient, IEventHub eventHub)
        {
            _settings = settings;
            _cacheTimestamp = cacheTimestamp;
            _globalAppSettings = globalAppSettings;
            _eventHub = eventHub;
            _messageClient = messageClient;

            // With no interval configured, the constructor makes no call, so the interval stays
            // whatever the base already holds.
            if (_settings.TagRefreshInterval != null)
            {
                UpdateRefreshInterval(TimeSpan.FromSeconds(_settings.TagRefreshInterval.Value));
            }
        }

        protected override void Update()
        {
            SettingsServer server = null; 
            try
            {
                server = _globalAppSettings.GetSnapshot().GetServer();

                var isServerStateSyncPaused = _globalAppSettings.GetSnapshot().GetServerStateSyncPaused();

                // While sync is paused, this returns before any request, so no event is published
                // for this run.
                if (isServerStateSyncPaused)
                {
                    return;
                }

                var response = _messageClient.GetAsync<ServerHttpGetTagSourceResponse>(new ServerHttpGetTagSourceRequest{ETag = _cacheTimestamp}, CancellationToken.None).Result;

                // With no combination list in the response, the cache and the stored ETag stay
                // unchanged, but the event below still goes out carrying the response's exception.
                if (response.ServerTagCombinationList?.TagCombinations != null)
                {
                    var items = response.ServerTagCombinationList.TagCombinations.Select(tc => new TagSourceItem { Tags = TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(tc) }).ToArray();
                    var eTag = response.ServerTagCombinationList.ETag;
                    TagSourceCache.Update(InstanceId, items, eTag, true);
                    _cacheTimestamp = eTag;
                }

                _eventHub.Publish(new ServerTagCacheUpdatedEvent(server, response.Exception));
            }
            catch (Exception ex)
            {
                // Logs the settings' server id when the lookup failed before server was set. The
                // event is published only when a server is known, and the exception is rethrown.
                ApplicationLog.WriteError("Error updating server tag cache for server {0}.", server == null ? _settings.ServerId : server.Url);
                if (server != null)
                {
                    _eventHub.Publish(new ServerTagCacheUpdatedEvent(server, ExceptionInfo.Create(ex)));
                }

                throw;
            }
        }

        public override void UpdateSettings(ITagSourceSettings settings)
        {
            _settings = (ServerTagSourceSettings)settings;

            // A missing interval falls back to DefaultUpdateInterval; a value of 30 becomes 30
            // seconds.
            var interval = _settings.TagRefreshInterval.HasValue ? TimeSpan.FromSeconds(_settings.TagRefreshInterval.Value) : DefaultUpdateInterval;
            UpdateRefreshInterval(interval);
        }
    }
}
