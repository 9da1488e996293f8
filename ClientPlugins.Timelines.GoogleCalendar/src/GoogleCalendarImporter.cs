/*
 * Queries the calendar service for a timeline's events in a time window and maps them to Group and
 * Activity objects from caller-supplied factories. It makes one group per calendar and one
 * activity per kept event. Timed events are clipped to the window, and all-day events are
 * stretched over it.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Common;

namespace ClientPlugins.Timelines.GoogleCalendar
{
  public class GoogleCalendarImporter
  {
    private readonly GoogleCalendarService googleCalendarService;
    private readonly GlobalAppSettings globalAppSettings;

    public GoogleCalendarImporter(GoogleCalendarService googleCalendarService, GlobalAppSettings globalAppSettings)
    {
      this.googleCalendarService = googleCalendarService;
      this.globalAppSettings = globalAppSettings;
    }

    public Activity[] GetEvents(string timelineKey, Func<Group> createGroup, Func<Activity> createActivity, string[] calendarIds, DateTime from, DateTime to)
    {
      // Blocks on the service task via Result, so failures surface as AggregateException and the
      // calling thread waits for the network call.
      return (from calendarGroup in googleCalendarService.GetCalendarEvents(timelineKey, @from, to, calendarIds).Result
              let @group = createGroup().Do(g =>
                                           {
                                             g.DisplayName = g.DisplayKey = calendarGroup.Title;
                                             g.Color = calendarGroup.Color;
                                             g.SourceId = calendarGroup.Id;
                                           })
              let userDayStartShift = this.globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan()
              from calendarEvent in calendarGroup.CalendarEvents.Where(j => j.IsAllDay == false ? true : DateTimeHelper.FromUnshiftedDateTime(j.StartTime) <= @from.AsStartDate(userDayStartShift)
                                                                                                        && DateTimeHelper.FromUnshiftedDateTime(j.EndTime) >= to.AsStartDate(userDayStartShift))
              select createActivity().Do(a =>
              {
                a.SourceId = calendarEvent.Id;
                // A summary "Standup" with location "Room 1" becomes "Standup (Room 1)"; a null or
                // empty location leaves the summary alone.
                a.DisplayName = calendarEvent.Summary + (string.IsNullOrEmpty(calendarEvent.Location) ? "" : " (" + calendarEvent.Location + ")");
                a.Group = @group;
                a.AdditionalData = calendarEvent.Description;

                if (calendarEvent.IsAllDay)
                {
                  // All-day events span the whole requested window and are marked inactive.
                  a.StartTime = @from;
                  a.EndTime = to;
                  a.IsActive = false;
                }
                else
                {
                  // Clips timed events to the window: with a 09:00–17:00 window, an 08:00–10:00
                  // event becomes 09:00–10:00.
                  a.StartTime = @from > calendarEvent.StartTime ? @from : calendarEvent.StartTime;
                  a.EndTime = to < calendarEvent.EndTime ? to : calendarEvent.EndTime;
                }
              })).ToArray();
    }
  }
}
