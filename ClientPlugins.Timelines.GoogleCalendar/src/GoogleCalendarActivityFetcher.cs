/*
 * Turns a range of day numbers into calendar activities for one timeline, newest day first. For
 * each day it asks GoogleCalendarImporter for that day's window, using the user's day-start shift
 * to place its boundaries. It then yields that day's activities lazily, latest end time first.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Common;

namespace ClientPlugins.Timelines.GoogleCalendar
{
  /// <summary>
  /// Activity fetcher for timelines that must be GoogleCalendarTimeline instances; any other
  /// timeline type fails with InvalidCastException on the first enumeration step.
  /// </summary>
  public class GoogleCalendarActivityFetcher : IActivityFetcher
  {
    private readonly ITimelineEntityFactory timelineEntityFactory;
    private readonly GoogleCalendarImporter googleCalendarImporter;
    private readonly GlobalAppSettings globalAppSettings;

    public GoogleCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter, GlobalAppSettings globalAppSettings)
    {
      this.timelineEntityFactory = timelineEntityFactory;
      this.googleCalendarImporter = googleCalendarImporter;
      this.globalAppSettings = globalAppSettings;
    }

    public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
    {
      // Being an iterator, this settings snapshot is read on the first MoveNext, not when
      // Enumerate is called, and one snapshot serves every day of the loop.
      var userDayStartShift = this.globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan();
      // Counts down so newer days come first: startDate 5 and endDate 7 query days 7, 6 and 5 in
      // that order, each a separate importer call.
      for (var i = endDate; i >= startDate; i--)
      {
        // The window for day i runs from its shifted start to the shifted start of day i + 1, so
        // each query covers exactly one user day.
        foreach (var activity in googleCalendarImporter.GetEvents(((GoogleCalendarTimeline)timeline).TimelineKey,
                                                                                      () => this.timelineEntityFactory.Create<Oblatix.CyveTor.Plugins.Groups.Group>(timeline),
                                                                                      () => this.timelineEntityFactory.Create<Activity>(timeline),
                                                                                      ((GoogleCalendarTimeline)timeline).CalendarsToShow,
                                                                                      WindowsDayStartShiftHelper.AsStartDateTime(i, userDayStartShift),
                                                                                      WindowsDayStartShiftHelper.AsStartDateTime(i + 1, userDayStartShift)).OrderByDescending(a => a.EndTime))
        {
          yield return activity;
        }
      }
    }
  }
}
