/*
 * Finds the tag sources in plug-in assemblies, keeps the configured instances by id, and writes
 * them all to a JSON file after each change. Start must run first: it builds the providers, links
 * saved instances to them, and tells each linked source of its loaded instance. Saving and
 * removing change the dictionary and file under a lock, then notify the instance's tag source
 * outside it. Instances whose plug-in is not loaded are kept and saved but get no calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Newtonsoft.Json;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Plugins;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// Knows the tag sources of the loaded plug-ins and keeps their instances (in a file of the data directory, in
    /// memory only when there is none). It tells each tag source of its instances being loaded, added, updated and
    /// removed. A tag source's service id is "CyveTor.TagSource." and the last part of its assembly's name.
    /// </summary>
    public class TagSourceService
    {
        public const string FileName = "TagSourceInstances.json";
        private const string ServiceIdPrefix = "CyveTor.TagSource.";

        /// <summary>
        /// Auto type names write a $type for each Settings value, which is declared as the
        /// interface, so reading the file can rebuild each source's own settings class.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented };

        private readonly object _syncRoot = new object();
        private readonly IEventHub _eventHub;
        private readonly TagSourceCache _tagSourceCache;
        private readonly IContainer _container;
        private readonly string _path;
        private readonly Dictionary<int, TagSourceInstance> _instances = new Dictionary<int, TagSourceInstance>();
        private TagSourceProvider[] _tagSources = new TagSourceProvider[0];

        public TagSourceService(IEventHub eventHub, TagSourceCache tagSourceCache, IContainer container, GlobalAppSettings globalAppSettings)
        {
            _eventHub = eventHub;
            _tagSourceCache = tagSourceCache;
            _container = container;
            var dataDirectory = globalAppSettings.GetSnapshot().DataDirectory;
            _path = dataDirectory == null ? null : Path.Combine(dataDirectory, FileName);
        }

        /// <summary>Builds the tag sources of the plug-in assemblies, loads the saved instances and raises <see cref="TagSourceServiceInitializedEvent"/>.</summary>
        public void Start(IEnumerable<Assembly> pluginAssemblies)
        {
            // Each concrete ITagSource class is resolved from the container. All classes of one
            // assembly share its id; for example, an assembly named A.B.Server gives
            // CyveTor.TagSource.Server.
            var tagSources = pluginAssemblies
                .SelectMany(a => a.GetLoadableTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(ITagSource).IsAssignableFrom(t))
                    .Select(t => new TagSourceProvider(new ServiceInfo(ServiceIdPrefix + a.GetName().Name.Split('.').Last()), (ITagSource)_container.Resolve(t))))
                .ToArray();

            var saved = _path != null && File.Exists(_path)
                ? JsonConvert.DeserializeObject<TagSourceInstance[]>(File.ReadAllText(_path), JsonSettings)
                : new TagSourceInstance[0];

            lock (_syncRoot)
            {
                _tagSources = tagSources;
                foreach (var instance in saved)
                {
                    // The provider is null when no loaded plug-in has the saved id; the instance
                    // is still kept, so it is saved again and not lost.
                    instance.TagSource = tagSources.FirstOrDefault(ts => ts.ServiceInfo.Id == instance.ServiceProviderId);
                    _instances[instance.Id] = instance;
                }
            }

            // Sources are told outside the lock, with the timestamp of the instance's cached tags,
            // or null when it has none.
            foreach (var instance in saved.Where(i => i.TagSource != null))
            {
                instance.TagSource.TagSource.InstanceLoaded(instance.Id, instance.Settings, _tagSourceCache.Get(instance.Id)?.Timestamp);
            }

            // The event carries every saved instance, whether linked or not.
            _eventHub.Publish(new TagSourceServiceInitializedEvent(saved));
        }

        public TagSourceProvider[] GetTagSources()
        {
            lock (_syncRoot)
            {
                return _tagSources;
            }
        }

        public TagSourceInstance[] GetTagSourceInstances()
        {
            lock (_syncRoot)
            {
                return _instances.Values.OrderBy(i => i.Id).ToArray();
            }
        }

        public void SaveTagSourceInstance(TagSourceInstance instance)
        {
            var isNew = instance.Id == 0;
            lock (_syncRoot)
            {
                if (isNew)
                {
                    // The next id is one above the largest: keys {1, 4} give 5, and no keys give 0
                    // + 1 = 1. An id freed at the top is given out again.
                    instance.Id = _instances.Keys.DefaultIfEmpty().Max() + 1;
                }

                _instances[instance.Id] = instance;
                Save();
            }

            if (isNew)
            {
                instance.TagSource?.TagSource.InstanceAdded(instance.Id, instance.Settings);
            }
            else
            {
                // An instance with a nonzero id that no source is running gets this call too;
                // BasicTagSource ignores ids it does not know.
                instance.TagSource?.TagSource.InstanceUpdated(instance.Id, instance.Settings);
            }
        }

        public void RemoveTagSourceInstance(int instanceId)
        {
            TagSourceInstance instance;
            lock (_syncRoot)
            {
                if (!_instances.Remove(instanceId, out instance))
                {
                    return;
                }

                Save();
            }

            // The cached tags are removed too, so an id given out again starts without the removed
            // instance's tags.
            _tagSourceCache.Remove(instanceId);
            instance.TagSource?.TagSource.InstanceRemoved(instanceId);
        }

        private void Save()
        {
            if (_path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // Ordered by id, the same order that GetTagSourceInstances returns.
                File.WriteAllText(_path, JsonConvert.SerializeObject(_instances.Values.OrderBy(i => i.Id).ToArray(), JsonSettings));
            }
        }
    }
}
