/*
 * Serves the day view for local timelines. For each timeline it starts a background task that
 * reads the timeline through LocalTimelineReader, turns the content into a result and calls back
 * once for that timeline. A load takes the activities in the date range and the folders after
 * position 0. An update takes only the activities, groups, group lists and folders whose change
 * position is after the given timestamp. Both return the content's Position, which the next update
 * sends back as its timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    /// <summary>
    /// Loads local timelines from their change logs, each timeline on its own; the timestamp is the position of the
    /// change log's last change, and an update gives what the changes after a timestamp made.
    /// </summary>
    public class LocalDayViewLoader : IDayViewLoader, IDayViewUpdater
    {
        private readonly LocalTimelineReader _timelineReader;
        private readonly GlobalAppSettings _globalAppSettings;

        public LocalDayViewLoader(LocalTimelineReader timelineReader, GlobalAppSettings globalAppSettings)
        {
            _timelineReader = timelineReader;
            _globalAppSettings = globalAppSettings;
        }

        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            // A load does not use the timestamp it is given: activities and folders are taken
            // after position 0.
            Begin(timelinesWithTimestamps, fromLocalTime, toLocalTime, onLoadComplete, (content, startDate, endDate, dayStartShift, timestamp) =>
                new DayViewLoadResult(content.GetActivities(startDate, endDate, dayStartShift, 0).ToArray(), content.GetEntitiesAfter<Folder>(0).ToArray(), content.Position));
        }

        public void BeginGetUpdates(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewUpdateResult>, Exception> onGetUpdatesComplete, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            // Each deleted-id list is empty, because a replayed change log yields only entities.
            Begin(timelinesWithTimestamps, fromLocalTime, toLocalTime, onGetUpdatesComplete, (content, startDate, endDate, dayStartShift, timestamp) =>
                new DayViewUpdateResult(
                    content.GetActivities(startDate, endDate, dayStartShift, timestamp).ToArray(), new string[0],
                    content.GetEntitiesAfter<Group>(timestamp).ToArray(), new string[0],
                    content.GetEntitiesAfter<GroupList>(timestamp).ToArray(), new string[0],
                    content.GetEntitiesAfter<Folder>(timestamp).ToArray(), new string[0],
                    content.Position));
        }

        private void Begin<TResult>(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, TResult>, Exception> onComplete, Func<LocalTimelineContent, int, int, TimeSpan, int, TResult> createResult)
            where TResult : class
        {
            // The shift is read once, before the tasks start, so every timeline in one call uses
            // the same day boundaries.
            var dayStartShift = _globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan();

            foreach (var timelineWithTimestamp in timelinesWithTimestamps)
            {
                var timeline = timelineWithTimestamp.Key;
                // The timestamp is the int Position of an earlier result; Convert.ToInt32 turns a
                // null value into 0, so a timeline without one gets every change after position 0.
                var timestamp = Convert.ToInt32(timelineWithTimestamp.Value);

                // The task is not awaited: the method returns at once, and the callbacks run on
                // thread-pool threads in whatever order the reads finish.
                Task.Run(async () =>
                {
                    TResult result = null;
                    Exception exception = null;
                    try
                    {
                        var content = await _timelineReader.ReadAsync(timeline).ConfigureAwait(false);
                        result = createResult(content, fromLocalTime.AsStartDate(dayStartShift), toLocalTime.AsEndDate(dayStartShift), dayStartShift, timestamp);
                    }
                    catch (Exception ex)
                    {
                        // A failed read or result is not rethrown; it goes to the callback
                        // together with a null result.
                        exception = ex;
                    }

                    // Each callback carries a one-entry dictionary for its own timeline, so a call
                    // with three timelines gives three callbacks.
                    onComplete(new Dictionary<Timeline, TResult> { { timeline, result } }, exception);
                });
            }
        }
    }
}
