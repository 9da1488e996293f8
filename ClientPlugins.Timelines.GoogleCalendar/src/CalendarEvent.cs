/*
 * Holds one calendar entry in a plain form and converts a Google Calendar API Event into it,
 * choosing between a timed value and a date-only value for the start and for the end.
 */
using System;
using System.Globalization;
using Google.Apis.Calendar.v3.Data;

namespace ClientPlugins.Timelines.GoogleCalendar;

public class CalendarEvent
{
    /// <summary>
    ///     ID
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    ///     Start time
    /// </summary>
    public DateTime StartTime { get; set; }

    /// <summary>
    ///     End time
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    ///     Summary or Title
    /// </summary>
    public string Summary { get; set; }

    public string Description { get; set; }

    public string Location { get; set; }

    public bool IsAllDay { get; set; }

    public static CalendarEvent FromGoogleEvent(Event googleEvent)
    {
        var e = new CalendarEvent
        {
            Id = googleEvent.Id, Summary = googleEvent.Summary, Description = googleEvent.Description,
            Location = googleEvent.Location
        };


        // Only the start decides IsAllDay, so an event whose start has no time of day counts as
        // all-day.
        e.IsAllDay = googleEvent.Start.DateTime == null;
        // Date-only values are parsed with the invariant culture to midnight of that day. If both
        // DateTime and Date are null, ParseExact throws.
        e.StartTime = googleEvent.Start.DateTime == null
            ? DateTime.ParseExact(googleEvent.Start.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture)
            : googleEvent.Start.DateTime.Value;
        e.EndTime = googleEvent.End.DateTime == null
            ? DateTime.ParseExact(googleEvent.End.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture)
            : googleEvent.End.DateTime.Value;


        return e;
    }
}
