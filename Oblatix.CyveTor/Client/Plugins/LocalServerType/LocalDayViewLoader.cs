using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    public class LocalDayViewLoader : IDayViewLoader, IDayViewUpdater
    {
        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            throw new NotSupportedException("The local source is not written yet.");
        }

        public void BeginGetUpdates(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewUpdateResult>, Exception> onGetUpdatesComplete, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            throw new NotSupportedException("The local source is not written yet.");
        }
    }
}
