/*
 * Groups calendar events under one ID, title and integer color.
 */
namespace ClientPlugins.Timelines.GoogleCalendar;

public class CalendarGroup
{
    /// <summary>
    ///     ID
    /// </summary>
    public string Id { get; set; }

    public string Title { get; set; }

    public int Color { get; set; }

    public CalendarEvent[] CalendarEvents { get; set; }
}
