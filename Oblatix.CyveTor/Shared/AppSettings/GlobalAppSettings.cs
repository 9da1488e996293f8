/*
 * Loads the settings file once at construction and merges it with the start values, which win,
 * into a snapshot that readers take under a lock. Updates go through a GlobalAppSettingsUpdater
 * from BeginUpdateAsync, which holds a one-permit semaphore until it is disposed. Its save copies
 * the file values, applies the changes and swaps in a new snapshot under the lock, then writes the
 * file and calls the subscribers outside it. A snapshot never changes after it is made, so a
 * reader keeps a consistent view until it asks again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Oblatix.CyveTor.Shared.AppSettings
{
    /// <summary>
    /// The program's settings, kept in a settings file in the data directory. Values that the program was started
    /// with (its command line) stand over the file's and are not written to it.
    /// </summary>
    public class GlobalAppSettings
    {
        public const string SettingsFileName = "settings.json";

        /// <summary>
        /// Guards the file values, the current snapshot and the subscriber list.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// One permit, held from BeginUpdateAsync until the updater is disposed, so only one
        /// updater exists at a time.
        /// </summary>
        private readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);
        private readonly string _dataDirectory;
        private readonly string _tempDirectory;
        private readonly Dictionary<string, JToken> _startValues;
        private readonly List<Action<IGlobalAppSettingsSnapshot>> _subscribers = new List<Action<IGlobalAppSettingsSnapshot>>();
        private Dictionary<string, JToken> _fileValues;
        private IGlobalAppSettingsSnapshot _snapshot;

        public GlobalAppSettings(string dataDirectory, string tempDirectory, IDictionary<string, object> startValues = null)
        {
            _dataDirectory = dataDirectory;
            _tempDirectory = tempDirectory ?? Path.Combine(Path.GetTempPath(), "CyveTor");
            // Converted to tokens once; a null value becomes a JSON null token.
            _startValues = (startValues ?? new Dictionary<string, object>()).ToDictionary(kv => kv.Key, kv => ToToken(kv.Value));

            var settingsPath = SettingsPath;
            _fileValues = settingsPath != null && File.Exists(settingsPath)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(settingsPath))
                : new Dictionary<string, JToken>();

            _snapshot = CreateSnapshot();
        }

        public bool ShiftDayEnabled => GetSnapshot().GetOrDefault<bool>("ShiftDayEnabled");

        public TimeSpan DayStartShift => GetSnapshot().GetOrDefault<TimeSpan>("DayStartShift");

        /// <summary>
        /// Null when no data directory was given; then nothing is read or written.
        /// </summary>
        private string SettingsPath => _dataDirectory == null ? null : Path.Combine(_dataDirectory, SettingsFileName);

        public IGlobalAppSettingsSnapshot GetSnapshot()
        {
            lock (_syncRoot)
            {
                return _snapshot;
            }
        }

        public T Get<T>(string key)
        {
            return GetSnapshot().Get<T>(key);
        }

        /// <summary>Calls back with the new snapshot each time the settings are saved.</summary>
        public IDisposable Subscribe(Action<IGlobalAppSettingsSnapshot> onChange)
        {
            lock (_syncRoot)
            {
                _subscribers.Add(onChange);
            }

            return Disposable.Create(() =>
            {
                lock (_syncRoot)
                {
                    _subscribers.Remove(onChange);
                }
            });
        }

        /// <summary>Starts an update; one update runs at a time, until its updater is disposed.</summary>
        public async Task<GlobalAppSettingsUpdater> BeginUpdateAsync(TimeSpan timeout)
        {
            // Waits at most the timeout; on failure no permit is held, so nothing has to be
            // released.
            if (!await _updateLock.WaitAsync(timeout).ConfigureAwait(false))
            {
                throw new TimeoutException("The settings are being updated by someone else.");
            }

            return new GlobalAppSettingsUpdater(this, () => _updateLock.Release());
        }

        internal async Task SaveAsync(IReadOnlyDictionary<string, object> changes, CancellationToken cancellationToken)
        {
            Action<IGlobalAppSettingsSnapshot>[] subscribers;
            IGlobalAppSettingsSnapshot snapshot;
            string json;

            lock (_syncRoot)
            {
                var fileValues = new Dictionary<string, JToken>(_fileValues);
                foreach (var change in changes)
                {
                    // A null change is stored as JSON null, which GetOrDefault reads as the
                    // default; a start value with the same key still wins in the snapshot.
                    fileValues[change.Key] = ToToken(change.Value);
                }

                _fileValues = fileValues;
                // The snapshot takes the change before the file is written; if the write throws,
                // the new values remain in memory and subscribers are not called.
                _snapshot = snapshot = CreateSnapshot();
                // Copied so the callbacks can run outside the lock.
                subscribers = _subscribers.ToArray();
                // Serialized from the file values only, so start values never reach disk.
                json = JsonConvert.SerializeObject(_fileValues, Formatting.Indented);
            }

            if (SettingsPath != null)
            {
                Directory.CreateDirectory(_dataDirectory);
                await File.WriteAllTextAsync(SettingsPath, json, cancellationToken).ConfigureAwait(false);
            }

            foreach (var subscriber in subscribers)
            {
                // Runs on the saving thread after the write; a throwing callback stops the later
                // ones and faults the save.
                subscriber(snapshot);
            }
        }

        private IGlobalAppSettingsSnapshot CreateSnapshot()
        {
            var values = new Dictionary<string, JToken>(_fileValues);
            foreach (var startValue in _startValues)
            {
                // Applied after the file values, so they win: a file "StorageProvider" of "X" with
                // a start value "Sqlite" gives "Sqlite".
                values[startValue.Key] = startValue.Value;
            }

            return new GlobalAppSettingsSnapshot(_dataDirectory, _tempDirectory, values);
        }

        private static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
    }
}
