/*
 * Gathers key changes while the update lock is held and hands them to GlobalAppSettings for
 * saving. When disposed, it releases the lock through the callback it was given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.CyveTor.Shared.AppSettings
{
    /// <summary>
    /// Collects changes to the settings; <see cref="SaveAsync"/> applies and writes them.
    /// </summary>
    public class GlobalAppSettingsUpdater : IDisposable
    {
        private readonly GlobalAppSettings _settings;
        private readonly Action _onDispose;
        private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
        private bool _isDisposed;

        internal GlobalAppSettingsUpdater(GlobalAppSettings settings, Action onDispose)
        {
            _settings = settings;
            _onDispose = onDispose;
        }

        public void Set(string key, object value)
        {
            // The last value set for a key wins.
            _changes[key] = value;
        }

        public Task SaveAsync(CancellationToken cancellationToken)
        {
            // Changes are not cleared, so saving again writes them all again.
            return _settings.SaveAsync(_changes, cancellationToken);
        }

        public void Dispose()
        {
            // Repeat disposals do nothing, so the lock is released only once per updater.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _onDispose();
        }
    }
}
