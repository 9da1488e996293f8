using System.Threading.Tasks;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// A source of tags: the <see cref="TagSourceService"/> tells it of its instances, and it fills their caches.
    /// </summary>
    public interface ITagSource
    {
        void InstanceLoaded(int instanceId, ITagSourceSettings settings, string cacheTimestamp);

        void InstanceAdded(int instanceId, ITagSourceSettings settings);

        void InstanceUpdated(int instanceId, ITagSourceSettings settings);

        void InstanceRemoved(int instanceId);

        Task RefreshAsync(int instanceId);
    }
}
