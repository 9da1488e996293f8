/*
 * Keeps the tag source service's server-tag instances matched to the server in the current
 * settings. Under a lock, UpdateTagSourceInstances collects every instance whose tag source has
 * the server-tags service id. With no server configured it removes all of them. Otherwise it keeps
 * the one whose settings name the current server, removes the rest, and saves a rebuilt instance
 * when its name, approval or refresh interval differ. It runs on demand, and on each settings
 * change once SubscribeToServerUpdateEvents is called.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Common.TagSources;
using System.Collections.Generic;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Common.Plugins.Timelines.Tags;

namespace Oblatix.CyveTor.Common.Servers.ServerTags
{
    public class ServerTagSourceInstanceUpdater
    {
        private readonly IEventHub _eventHub;
        private readonly TagSourceService _tagSourceService;
        private readonly GlobalAppSettings _globalAppSettings;
        /// <summary>
        /// Serializes syncs from settings-change callbacks and direct callers, so two syncs never
        /// interleave.
        /// </summary>
        private readonly object _syncRoot = new object();
        
        public ServerTagSourceInstanceUpdater(IEventHub eventHub, TagSourceService tagSourceService, GlobalAppSettings globalAppSettings)
        {
            _eventHub = eventHub;
            _tagSourceService = tagSourceService;
            _globalAppSettings = globalAppSettings;
        }

        public void SubscribeToServerUpdateEvents()
        {
            _globalAppSettings.Subscribe(OnSettingsChange);
        }

        private void OnSettingsChange(IGlobalAppSettingsSnapshot snapshot)
        {
            UpdateTagSourceInstances();
        }

        public void UpdateTagSourceInstances()
        {
            lock (_syncRoot)
            {
                // Instances whose TagSource is null are skipped rather than dereferenced.
                var serverTagSourceInstances = _tagSourceService.GetTagSourceInstances()
                                                                .Where(i =>
                                                                       i.TagSource != null && 
                                                                       i.TagSource.ServiceInfo.Id == "CyveTor.TagSource.ServerTags")
                                                                .ToArray();

                var server = _globalAppSettings.GetSnapshot().GetServer();
                if (server == null)
                {
                    DeleteTagSourceInstances(serverTagSourceInstances, server);
                    return;
                }

                CreateOrUpdateTagSourceInstances(serverTagSourceInstances, server);
            }
        }

        private void CreateOrUpdateTagSourceInstances(TagSourceInstance[] serverTagSourceInstances, SettingsServer server)
        {
            // Single throws unless exactly one registered tag source has the server-tags id.
            var serverTagSource = _tagSourceService.GetTagSources().Single(ts => ts.ServiceInfo.Id == "CyveTor.TagSource.ServerTags");
            // SingleOrDefault throws if two instances point at the same server id.
            var serverTagSourceInstance = serverTagSourceInstances.SingleOrDefault(i => ((ServerTagSourceSettings)i.Settings).ServerId == server.Id);
            // Removes instances for other servers; when no match was found, all of them go.
            DeleteTagSourceInstances(serverTagSourceInstances.Where(i => i != serverTagSourceInstance), server);

            var tagSourceName = server.Url;
            bool isApprovedTagSource = true;

            // An existing instance for this server with the same URL and approval, but interval 60
            // while settings say 120, counts as changed and is rebuilt.
            bool tagSourceVersionChanged = serverTagSourceInstance == null ||
                                           serverTagSourceInstance.Name != tagSourceName ||
                                           serverTagSourceInstance.IsApprovedTagSource != isApprovedTagSource ||
                                           ((ServerTagSourceSettings)serverTagSourceInstance.Settings).TagRefreshInterval != server.TagRefreshInterval;
            if (tagSourceVersionChanged)
            {
                // Announces a URL change, including when no instance existed before, in which case
                // the old name passed is null.
                if (serverTagSourceInstance?.Name != tagSourceName)
                {
                    _eventHub.Publish(new ServerTagSourceServerBeforeChangeEvent(tagSourceName, serverTagSourceInstance?.Name));
                }

                // Rebuilds from the old instance's id and update history so the save replaces that
                // record. A first instance gets id 0 and the current UTC time.
                serverTagSourceInstance =
                    new TagSourceInstance(
                        serverTagSourceInstance?.Id ?? 0,
                        serverTagSource,
                        tagSourceName,
                        null,
                        isApprovedTagSource,
                        new ServerTagSourceSettings { ServerId = server.Id, TagRefreshInterval = server.TagRefreshInterval },
                        serverTagSourceInstance?.LastSuccessUpdateTime,
                        serverTagSourceInstance?.LastUpdateTime,
                        serverTagSourceInstance?.LastUpdateError,
                        serverTagSourceInstance?.UpdatedUtcTime ?? DateTime.UtcNow,
                        serverTagSourceInstance?.Timestamp
                    );

                _tagSourceService.SaveTagSourceInstance(serverTagSourceInstance);
            }
        }

        private void DeleteTagSourceInstances(IEnumerable<TagSourceInstance> serverTagSourceInstances, SettingsServer server)
        {
            foreach (var serverTagSourceInstance in serverTagSourceInstances)
            {
                _tagSourceService.RemoveTagSourceInstance(serverTagSourceInstance.Id);
            }
        }
    }
}
