using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Common.Messaging;
using Oblatix.CyveTor.Shared.AppSettings;
using Shared.Storage;

namespace Oblatix.CyveTor.Client.Tagging.Messaging
{
    /// <summary>
    /// Asks the tagging service (at the address of the setting "TaggingServiceAddress") about the tag timeline.
    /// </summary>
    public class TaggingMessageClient : MessageClient
    {
        public const string AddressKey = "TaggingServiceAddress";

        public TaggingMessageClient(GlobalAppSettings globalAppSettings) : base(() => globalAppSettings.GetSnapshot().GetOrDefault<string>(AddressKey))
        {
        }

        /// <summary>The position of the tag timeline's last change; null when it has none.</summary>
        public Task<RandomSequence> GetCurrentTagTimelineTimestampAsync(CancellationToken cancellationToken)
        {
            return GetAsync<RandomSequence>(new GetCurrentTagTimelineTimestampRequest(), cancellationToken);
        }

        public Task<RecentTag[]> GetRecentTagsAsync(CancellationToken cancellationToken)
        {
            return GetAsync<RecentTag[]>(new GetRecentTagsRequest(), cancellationToken);
        }
    }
}
