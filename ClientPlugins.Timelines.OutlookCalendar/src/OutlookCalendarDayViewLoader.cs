/*
 * Loads Outlook calendar events for a day view on a queued work item and reports back only through
 * onLoadComplete. Each timeline in the dictionary is loaded and reported on its own, so the
 * callback runs once per timeline with a one-entry dictionary. When one timeline fails, the error
 * is logged and that timeline is reported with a null result plus the exception. The loop then
 * carries on with the next timeline. An exception that escapes this per-timeline handling is
 * reported once more, with null results for every timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookCalendarDayViewLoader : IDayViewLoader
    {
        private readonly ITimelineEntityFactory timelineEntityFactory;
        private readonly GlobalAppSettings globalAppSettings;

        public OutlookCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory,
                                            GlobalAppSettings globalAppSettings)
        {
            this.timelineEntityFactory = timelineEntityFactory;
            this.globalAppSettings = globalAppSettings;
        }

        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime,
                              DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            // BeginLoad returns after queuing the work, so callers must not expect any result to
            // exist when it returns.
            ThreadHelper.QueueUserWorkItem(
                () =>
                {
                    try
                    {
                        foreach (Timeline timeline in timelinesWithTimestamps.Keys)
                        {
                            try
                            {
                                // A non-Outlook timeline throws here and is reported through the
                                // per-timeline catch below, not the outer one.
                                var outlookTimeline = (OutlookCalendarTimeline) timeline;
                                // The window is fromLocalTime to toLocalTime as given, not split
                                // into days. The settings snapshot is read again for each
                                // timeline. The result carries an empty folder array and null as
                                // its third argument.
                                onLoadComplete(
                                    new[] {timeline}.ToDictionary(
                                        d => d,
                                        d => new DayViewLoadResult(OutlookCalendarImporter.GetEvents(
                                                                       outlookTimeline.OutlookCalendars,
                                                                       outlookTimeline.UseCategories,
                                                                       () =>
                                                                           timelineEntityFactory
                                                                               .Create<Group>(outlookTimeline),
                                                                       () =>
                                                                           timelineEntityFactory
                                                                               .Create<Activity>(outlookTimeline),
                                                                       fromLocalTime,
                                                                       toLocalTime,
                                                                       globalAppSettings.GetSnapshot()
                                                                           .GetDayStartShiftAsTimeSpan()),
                                                                   new Folder[0],
                                                                   null)), null);
                            }
                            catch (Exception ex)
                            {
                                // This catch also covers an exception thrown by onLoadComplete in
                                // the success call above. In that case the callback runs a second
                                // time for the same timeline, now with a null result.
                                ApplicationLog.WriteError(ex);
                                onLoadComplete(new[] {timeline}.ToDictionary(d => d, d => (DayViewLoadResult) null),
                                               ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This is reached only when something outside the inner try throws, for
                        // example onLoadComplete throwing inside the inner catch. Every timeline
                        // is then reported null, including ones whose results were already
                        // delivered.
                        ApplicationLog.WriteError(ex);
                        onLoadComplete(
                            timelinesWithTimestamps.Keys.ToDictionary(d => d, d => (DayViewLoadResult) null), ex);
                    }
                });
        }

    }
}
