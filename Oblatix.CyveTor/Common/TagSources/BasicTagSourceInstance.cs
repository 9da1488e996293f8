/*
 * Runs a subclass's Update on a thread-pool timer. Start sets the id and cache that the update
 * uses, fires the timer at once, and then fires it every refresh interval. Timer ticks and outside
 * refreshes share RefreshAsync, which hands back the update already running rather than starting a
 * second one. One lock guards the interval, the started flag and the running task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Logging;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// One instance of a <see cref="BasicTagSource"/>: once started it runs <see cref="Update"/> at once and then at its
    /// refresh interval, one update at a time.
    /// </summary>
    public abstract class BasicTagSourceInstance
    {
        protected static readonly TimeSpan DefaultUpdateInterval = TimeSpan.FromMinutes(5);

        private readonly object _syncRoot = new object();
        private readonly Timer _timer;
        private TimeSpan _refreshInterval = DefaultUpdateInterval;
        private bool _isStarted;
        private Task _updateTask;

        protected BasicTagSourceInstance()
        {
            // A faulted tick is written to the application log, since nothing else waits on the
            // timer's task.
            _timer = new Timer(_ => RefreshAsync().ContinueWith(t => ApplicationLog.WriteError(t.Exception), TaskContinuationOptions.OnlyOnFaulted));
        }

        protected int InstanceId { get; private set; }

        protected ITagSourceCache TagSourceCache { get; private set; }

        public abstract void UpdateSettings(ITagSourceSettings settings);

        protected abstract void Update();

        protected void UpdateRefreshInterval(TimeSpan refreshInterval)
        {
            lock (_syncRoot)
            {
                _refreshInterval = refreshInterval;
                // Before Start the interval is only stored, and Start uses it; after Start, the
                // next tick comes one full new interval from now.
                if (_isStarted)
                {
                    _timer.Change(refreshInterval, refreshInterval);
                }
            }
        }

        internal void Start(int instanceId, ITagSourceCache tagSourceCache)
        {
            lock (_syncRoot)
            {
                InstanceId = instanceId;
                TagSourceCache = tagSourceCache;
                _isStarted = true;
                _timer.Change(TimeSpan.Zero, _refreshInterval);
            }
        }

        internal void Stop()
        {
            lock (_syncRoot)
            {
                _isStarted = false;
                _timer.Dispose();
            }
        }

        internal Task RefreshAsync()
        {
            lock (_syncRoot)
            {
                // While an update runs, its task is returned. The reset below also takes the lock,
                // so it can only happen after this assignment, even if Update ends at once.
                return _updateTask ??= Task.Run(() =>
                {
                    try
                    {
                        Update();
                    }
                    finally
                    {
                        lock (_syncRoot) _updateTask = null;
                    }
                });
            }
        }
    }
}
