/*
 * Loads day-view data for several calendar timelines on a background work item. It runs one
 * importer query per timeline over the given local time range. The callback fires once per
 * timeline with a one-entry dictionary, carrying either the result or the exception for that
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Plugins.Groups;

namespace ClientPlugins.Timelines.GoogleCalendar
{
  public class GoogleCalendarDayViewLoader : IDayViewLoader
  {
    private readonly ITimelineEntityFactory timelineEntityFactory;
    private readonly GoogleCalendarImporter googleCalendarImporter;

    public GoogleCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter)
    {
      this.timelineEntityFactory = timelineEntityFactory;
      this.googleCalendarImporter = googleCalendarImporter;
    }

    /// <summary>
    /// Returns at once; onLoadComplete is invoked later on the queued work item's thread, possibly
    /// many times, and the timestamp values in the dictionary are not read.
    /// </summary>
    public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
    {
      ThreadHelper.QueueUserWorkItem(() =>
      {
        try
        {
          foreach (var timeline in timelinesWithTimestamps.Keys)
          {
            try
            {
              // Each result holds the timeline's activities, an empty folder array and null as its
              // third argument; the single-key dictionary lets callers merge partial results as
              // they arrive.
              onLoadComplete(new[] { timeline }.ToDictionary(d => d, c => new DayViewLoadResult(googleCalendarImporter.GetEvents(((GoogleCalendarTimeline)c).TimelineKey,
                                                                                                                            () => this.timelineEntityFactory.Create<Group>(timeline),
                                                                                                                            () => this.timelineEntityFactory.Create<Activity>(timeline),
                                                                                                                            ((GoogleCalendarTimeline)c).CalendarsToShow,
                                                                                                                            fromLocalTime,
                                                                                                                            toLocalTime),
                                                                                                 new Folder[0],
                                                                                                 null)), null);
            }
            catch (Exception ex)
            {
              // One failing timeline reports a null result with its exception and the loop goes on
              // to the rest. An exception thrown by onLoadComplete itself inside the try also
              // lands here, so the callback is called again for that timeline.
              onLoadComplete(new[] { timeline }.ToDictionary(d => d, c => (DayViewLoadResult)null), ex);
            }
          }
        }
        catch (Exception ex)
        {
          // Reached only if enumerating the keys fails or the per-timeline handler throws; every
          // timeline is then reported as null with the same exception.
          onLoadComplete(timelinesWithTimestamps.Keys.ToDictionary(d => d, c => (DayViewLoadResult)null), ex);
        }
      });
    }
  }
}
