/*
 * Keeps the tag source cache for a single instance in step with the local tag timeline. The first
 * instance that is added or loaded is claimed, change events for it are subscribed to, and a
 * refresh starts at once. Later change events for the same timeline restart a one-shot 100 ms
 * timer, which debounces a burst of changes into one refresh. RefreshAsync lets only one
 * background refresh run at a time. Refresh reloads items only when the timeline timestamp differs
 * from the one last cached.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Oblatix.CyveTor.Common.Timelines;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Tags;

namespace Oblatix.CyveTor.Common.TagSources.LocalTagTimeline;

public class LocalTagTimelineTagSource : ITagSource, IDisposable
{
    private readonly ITagSourceCache _tagSourceCache;
    private readonly LocalTagTimelineRepository _localTagTimelineRepository;
    private readonly IObservable<TimelineChangesAddedEvent> _timelineUpdatedEventObservable;
    private readonly IViewTimelineCache _viewTimelineCache;
    /// <summary>
    /// Guards _refreshTask, so that checking, creating and clearing the running refresh cannot
    /// interleave.
    /// </summary>
    private readonly object _syncRoot = new();
    private readonly Timer _refreshTimer;
    /// <summary>
    /// Holds the string form of the hash of the last timestamp written to the cache. It is null for
    /// a newly added instance, so a null timestamp from the repository matches it and the update is
    /// skipped.
    /// </summary>
    private string _cacheTimestamp;
    /// <summary>
    /// A value of 0 means no instance has been claimed yet.
    /// </summary>
    private int _instanceId;
    private Task _refreshTask;
    private bool _isDisposed;
    private IDisposable _timelineUpdatedSubscription;

    public Timeline TagTimeline
    {
        get
        {
            return _viewTimelineCache.LocalTagTimeline;
        }
    }

    public LocalTagTimelineTagSource(ITagSourceCache tagSourceCache, LocalTagTimelineRepository localTagTimelineRepository, IObservable<TimelineChangesAddedEvent> timelineUpdatedEventObservable, IViewTimelineCache viewTimelineCache)
    {
        _tagSourceCache = tagSourceCache;
        _localTagTimelineRepository = localTagTimelineRepository;
        _timelineUpdatedEventObservable = timelineUpdatedEventObservable;
        _viewTimelineCache = viewTimelineCache;

        // AutoReset false makes the timer fire once per Start, so each restart delays the refresh
        // by a full 100 ms.
        _refreshTimer = new Timer(100) { AutoReset = false };
        _refreshTimer.Elapsed += (_, _) =>
        {
            RefreshAsync(_instanceId).ContinueWith(t =>
            {
                if (t.Exception != null) ApplicationLog.WriteError(t.Exception);
            });
        };
    }

    public void InstanceLoaded(int instanceId, ITagSourceSettings settings, string cacheTimestamp)
    {
        OnInstanceAddedOrLoaded(instanceId, cacheTimestamp);
    }

    public void InstanceAdded(int instanceId, ITagSourceSettings settings)
    {
        OnInstanceAddedOrLoaded(instanceId, null);
    }

    public void InstanceUpdated(int instanceId, ITagSourceSettings settings)
    {
    }

    public void InstanceRemoved(int instanceId)
    {
    }

    public Task RefreshAsync(int instanceId)
    {
        lock (_syncRoot)
        {
            // If a refresh is already running, callers get that same task instead of starting a
            // second one.
            _refreshTask ??= Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only a TimeoutException wrapped by a blocking .Result call causes a retry. A
                    // success or a disposed source breaks the loop, and any other error is logged.
                    while (true)
                    {
                        try
                        {
                            if (!_isDisposed)
                            {
                                Refresh(_cacheTimestamp);
                            }

                            break;
                        }
                        catch (AggregateException exc) when (exc.InnerException is TimeoutException)
                        {
                            ApplicationLog.WriteInfo("LocalTagTimelineTagSource update timed out. Retrying ...");
                        }
                    }
                }
                catch (Exception exc)
                {
                    ApplicationLog.WriteError(exc);
                }
                finally
                {
                    // Clearing the task under the same lock lets the next call start a fresh
                    // refresh.
                    lock (_syncRoot) _refreshTask = null;
                }
            });

            return _refreshTask;
        }
    }

    private void OnInstanceAddedOrLoaded(int instanceId, string cacheTimestamp)
    {
        // Every later instance is ignored; this source serves only the first one.
        if (_instanceId != 0)
        {
            return;
        }

        _instanceId = instanceId;
        _cacheTimestamp = cacheTimestamp;
        _timelineUpdatedSubscription = _timelineUpdatedEventObservable.Subscribe(OnTimelineUpdated);

        RefreshAsync(instanceId).ContinueWith(t =>
        {
            if (t.Exception != null) ApplicationLog.WriteError(t.Exception);
        });
    }

    private void OnTimelineUpdated(TimelineChangesAddedEvent @event)
    {
        // Changes to any other timeline are ignored.
        if (TagTimeline.TimelineKey != @event.TimelineKey)
        {
            return;
        }

        StartRefreshTimer();
    }

    private void StartRefreshTimer()
    {
        // Stopping first restarts the countdown. After disposal the timer is stopped and not
        // started again.
        _refreshTimer.Stop();
        if (_isDisposed) return;
        _refreshTimer.Start();
    }

    private void Refresh(string cacheTimestamp)
    {
        // The timestamp is reduced to its hash code and then to a string; for example, a hash of
        // 12345 gives "12345", and a stored value equal to that means nothing is fetched.
        var currentTimestamp = _localTagTimelineRepository.GetCurrentTimestamp()?.GetHashCode();
        var timestampStr = currentTimestamp?.ToString();

        if (timestampStr == cacheTimestamp)
        {
            return;
        }

        var tagSourceItems = _localTagTimelineRepository.GetTagSourceItems();
        _tagSourceCache.Update(_instanceId, tagSourceItems, timestampStr, false);

        // The stored value changes only after the cache update succeeds, so a failed update is
        // tried again on the next refresh.
        _cacheTimestamp = timestampStr;
    }

    public void Dispose()
    {
        // The subscription is released on every call, while the timer stop and the flag run only
        // once.
        _timelineUpdatedSubscription?.Dispose();

        if (_isDisposed) return;
        _refreshTimer.Stop();
        _isDisposed = true;
    }
}
