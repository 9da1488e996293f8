/*
 * Tag source for server tags. It holds the app settings, message client and event hub given at
 * construction and passes them to each ServerTagSourceInstance it creates, which does the actual
 * fetching.
 */
using Oblatix.CyveTor.Common.TagSources;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Common.Messaging;

namespace Oblatix.CyveTor.Common.Servers.ServerTags
{
    public class ServerTagSource : BasicTagSource
    {
        private readonly GlobalAppSettings _globalAppSettings;
        private readonly MessageClient _messageClient;
        private readonly IEventHub _eventHub;

        public ServerTagSource(ITagSourceCache tagSourceCache, GlobalAppSettings globalAppSettings, IEventHub eventHub, MessageClient messageClient) : base(tagSourceCache)
        {
            _globalAppSettings = globalAppSettings;
            _messageClient = messageClient;
            _eventHub = eventHub;
        }

        protected override BasicTagSourceInstance CreateServerTagSourceInstance(ITagSourceSettings settings, string cacheTimestamp)
        {
            // The cast requires the settings to be ServerTagSourceSettings; any other type throws
            // InvalidCastException.
            return new ServerTagSourceInstance((ServerTagSourceSettings)settings, cacheTimestamp, _globalAppSettings, _messageClient, _eventHub);
        }
    }
}
