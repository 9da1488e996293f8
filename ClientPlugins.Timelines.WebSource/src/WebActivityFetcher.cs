/*
 * Supplies activities by fetching a web timeline one day at a time, newest day first, through the
 * TimelineDtoTranslator it shares with the day view loader. Each request covers one day's start up
 * to the next day's start, after the global day-start shift is applied. The resulting DTO is
 * translated, and its activities are yielded ordered by EndTime, latest first.
 */
using ClientPlugins.Timelines.WebSource.Wizard;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using System.Collections.Generic;
using System.Linq;

namespace ClientPlugins.Timelines.WebSource
{
    public class WebActivityFetcher : IActivityFetcher
    {
        private readonly TimelineDtoTranslator _timelineDtoTranslator;
        private readonly WebSourceTimelineSourceAddressSerializer _addressSerializer;
        private readonly GlobalAppSettings _globalAppSettings;

        public WebActivityFetcher(TimelineDtoTranslator timelineDtoTranslator, WebSourceTimelineSourceAddressSerializer addressSerializer, GlobalAppSettings globalAppSettings)
        {
            _timelineDtoTranslator = timelineDtoTranslator;
            _addressSerializer = addressSerializer;
            _globalAppSettings = globalAppSettings;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // Read once when enumeration starts, so every day in this enumeration uses the same
            // shift.
            var dayStartShift = _globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan();
            // Counts down, so for startDate 3 and endDate 5 the days come in the order 5, 4, 3; as
            // an iterator it fetches nothing until enumerated, and each later day only when the
            // caller asks for more.
            for (var date = endDate; date >= startDate; date--)
            {
                // Blocks on the HTTP call; a failure surfaces through Result as an
                // AggregateException thrown out of the enumeration.
                var timelineDto = HttpHelper.GetTimelineAsync(_addressSerializer.Deserialize(timeline.SourceAddress),
                    WindowsDayStartShiftHelper.AsStartDateTime(date, dayStartShift),
                    WindowsDayStartShiftHelper.AsStartDateTime(date + 1, dayStartShift)).Result;
                _timelineDtoTranslator.SetTimeline(timeline, timelineDto);
                // The array holds this day's ordered activities, so yielding from it is unaffected
                // when the shared translator is reset by the next SetTimeline.
                var activities = _timelineDtoTranslator.Activities.Values.OrderByDescending(a => a.EndTime).ToArray();
                foreach (var activity in activities)
                {
                    yield return activity;
                }
            }
        }
    }
}
