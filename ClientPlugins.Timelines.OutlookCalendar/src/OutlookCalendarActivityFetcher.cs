/*
 * Streams Outlook calendar events as activities for one timeline, newest day first. For each
 * integer date from endDate down to startDate it asks OutlookCalendarImporter for the events
 * between that day's shifted start and the next day's shifted start. It then yields them in
 * descending end-time order. Groups and activities are built through the shared entity factory, so
 * each one is bound to the timeline being enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookCalendarActivityFetcher : IActivityFetcher
    {
        private readonly ITimelineEntityFactory timelineEntityFactory;
        private readonly GlobalAppSettings globalAppSettings;

        public OutlookCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory,
                                              GlobalAppSettings globalAppSettings)
        {
            this.timelineEntityFactory = timelineEntityFactory;
            this.globalAppSettings = globalAppSettings;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query,
                                               bool matchAdditionalData)
        {
            // Because this is an iterator, the cast runs on the first MoveNext and not at the
            // call, and any other timeline type throws InvalidCastException there.
            var outlookTimeline = (OutlookCalendarTimeline) timeline;

            // The settings are read once per enumeration, so every day in one run uses the same
            // day start shift.
            var snapshot = globalAppSettings.GetSnapshot();
            var dayStartShift = snapshot.GetDayStartShiftAsTimeSpan();

            // Dates go from endDate down to startDate, both included: endDate 10 and startDate 8
            // give days 10, 9 and 8. If startDate is greater than endDate, nothing is yielded.
            for (int date = endDate; date >= startDate; date--)
            {
                // Both window bounds use the same shift, so the end of one day's window equals the
                // start of the previous day's window.
                var dayActivities = OutlookCalendarImporter.GetEvents(outlookTimeline.OutlookCalendars,
                    outlookTimeline.UseCategories,
                    () => timelineEntityFactory.Create<Group>(outlookTimeline),
                    () => timelineEntityFactory.Create<Activity>(outlookTimeline),
                    WindowsDayStartShiftHelper.AsStartDateTime(date, dayStartShift),
                    WindowsDayStartShiftHelper.AsStartDateTime(date + 1, dayStartShift),
                    dayStartShift);
                // Sorting happens only within one day; the backwards day loop provides the
                // ordering across days.
                var orderedDayActivities = dayActivities.OrderByDescending(a => a.EndTime);
                foreach (var activity in orderedDayActivities)
                {
                    yield return activity;
                }
            }
        }
    }
}
