/*
 * Answers an activity search on one local timeline: it reads the timeline's change log, keeps the
 * activities that overlap the day range under the current day start shift, sorts them so the
 * latest end time comes first, and filters them by the query if one was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.CyveTorGrammar;
using Oblatix.CyveTor.Shared.CyveTorGrammar.QueryEvaluation;
using Oblatix.CyveTor.Shared.DayStartShift;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    public class LocalActivityFetcher : IActivityFetcher
    {
        private readonly LocalTimelineReader _timelineReader;
        private readonly MTGrammarWrapper _queryParser;
        private readonly GlobalAppSettings _globalAppSettings;

        public LocalActivityFetcher(LocalTimelineReader timelineReader, MTGrammarWrapper queryParser, GlobalAppSettings globalAppSettings)
        {
            _timelineReader = timelineReader;
            _queryParser = queryParser;
            _globalAppSettings = globalAppSettings;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // A null or empty query leaves the matcher null, which lets every activity in the
            // range through the filter below.
            var queryMatcher = !String.IsNullOrEmpty(query) ? new QueryToActivityMatcher(_queryParser, query) : null;
            // GetAwaiter().GetResult() blocks the calling thread until the read completes and
            // rethrows its exception unwrapped.
            var content = _timelineReader.ReadAsync(timeline).GetAwaiter().GetResult();

            // Sorting and filtering are deferred, so they run only when the caller enumerates the
            // result.
            return content.GetActivities(startDate, endDate, _globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan(), 0)
                .OrderByDescending(activity => activity.EndTime)
                .Where(activity => queryMatcher == null || queryMatcher.IsSatisfiedBy(activity, matchAdditionalData));
        }
    }
}
