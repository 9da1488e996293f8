using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Views.DayView
{
    /// <summary>
    /// Tells what changed in timelines after the timestamps a load or an earlier update gave.
    /// </summary>
    public interface IDayViewUpdater
    {
        void BeginGetUpdates(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewUpdateResult>, Exception> onGetUpdatesComplete, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete);
    }
}
