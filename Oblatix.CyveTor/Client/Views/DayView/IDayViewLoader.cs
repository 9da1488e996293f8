using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Views.DayView
{
    /// <summary>
    /// Loads what timelines of one source type hold between two local times. The loader may call back once for
    /// all timelines or once for each; a timeline whose load failed comes back with a null result and the exception.
    /// </summary>
    public interface IDayViewLoader
    {
        void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete);
    }
}
