/*
 * Holds the last tags of each tag source instance in a dictionary by instance id, read once from
 * the JSON file when the cache is built. Update and Remove change the dictionary under one lock
 * and rewrite the whole file each time; Get reads under the same lock. Without a data directory
 * nothing is read or written.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Oblatix.CyveTor.Shared.AppSettings;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// The tag source instances' tags, kept in a file of the data directory (in memory only when there is none).
    /// </summary>
    public class TagSourceCache : ITagSourceCache
    {
        public const string FileName = "TagSourceCache.json";

        private readonly object _syncRoot = new object();
        private readonly string _path;
        private readonly Dictionary<int, TagSourceCacheEntry> _entries;

        public TagSourceCache(GlobalAppSettings globalAppSettings)
        {
            var dataDirectory = globalAppSettings.GetSnapshot().DataDirectory;
            _path = dataDirectory == null ? null : Path.Combine(dataDirectory, FileName);
            _entries = _path != null && File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<int, TagSourceCacheEntry>>(File.ReadAllText(_path))
                : new Dictionary<int, TagSourceCacheEntry>();
        }

        public void Update(int instanceId, TagSourceItem[] items, string timestamp, bool isApproved)
        {
            lock (_syncRoot)
            {
                // The whole entry is replaced, so an instance keeps only its last items, timestamp
                // and approval.
                _entries[instanceId] = new TagSourceCacheEntry { Items = items, Timestamp = timestamp, IsApproved = isApproved };
                Save();
            }
        }

        public TagSourceCacheEntry Get(int instanceId)
        {
            lock (_syncRoot)
            {
                // Null for an id with no entry; otherwise the stored entry object itself.
                return _entries.TryGetValue(instanceId, out var entry) ? entry : null;
            }
        }

        public void Remove(int instanceId)
        {
            lock (_syncRoot)
            {
                // Removing an id that has no entry causes no file write.
                if (_entries.Remove(instanceId))
                {
                    Save();
                }
            }
        }

        private void Save()
        {
            if (_path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // Json.NET writes the int keys as property names, e.g. {"3": {...}}, and the
                // constructor reads them back as ints.
                File.WriteAllText(_path, JsonConvert.SerializeObject(_entries, Formatting.Indented));
            }
        }
    }
}
