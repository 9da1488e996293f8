/*
 * Keeps the running instances of a tag source by instance id and passes the service's calls on to
 * them. Loading and adding both create an instance through the subclass and start it with the
 * shared cache. Updates go to the running instance, removal stops it, and a refresh returns that
 * instance's update task.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// A tag source whose instances each update their cache on their own, at their refresh interval.
    /// </summary>
    public abstract class BasicTagSource : ITagSource
    {
        private readonly ITagSourceCache _tagSourceCache;
        private readonly ConcurrentDictionary<int, BasicTagSourceInstance> _instances = new ConcurrentDictionary<int, BasicTagSourceInstance>();

        protected BasicTagSource(ITagSourceCache tagSourceCache)
        {
            _tagSourceCache = tagSourceCache;
        }

        public void InstanceLoaded(int instanceId, ITagSourceSettings settings, string cacheTimestamp)
        {
            // A loaded instance gets the timestamp of its cached tags; an added one gets null, as
            // it has no cache yet.
            Start(instanceId, CreateServerTagSourceInstance(settings, cacheTimestamp));
        }

        public void InstanceAdded(int instanceId, ITagSourceSettings settings)
        {
            Start(instanceId, CreateServerTagSourceInstance(settings, null));
        }

        public void InstanceUpdated(int instanceId, ITagSourceSettings settings)
        {
            // Ids with no running instance are ignored here, in removal and in refresh, which then
            // returns a completed task.
            if (_instances.TryGetValue(instanceId, out var instance))
            {
                instance.UpdateSettings(settings);
            }
        }

        public void InstanceRemoved(int instanceId)
        {
            if (_instances.TryRemove(instanceId, out var instance))
            {
                instance.Stop();
            }
        }

        public Task RefreshAsync(int instanceId)
        {
            return _instances.TryGetValue(instanceId, out var instance) ? instance.RefreshAsync() : Task.CompletedTask;
        }

        protected abstract BasicTagSourceInstance CreateServerTagSourceInstance(ITagSourceSettings settings, string cacheTimestamp);

        private void Start(int instanceId, BasicTagSourceInstance instance)
        {
            // The instance is stored before Start, so RefreshAsync and InstanceRemoved can already
            // find it while its first update runs.
            _instances[instanceId] = instance;
            instance.Start(instanceId, _tagSourceCache);
        }
    }
}
