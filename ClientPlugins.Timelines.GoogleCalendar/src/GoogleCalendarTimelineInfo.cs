namespace ClientPlugins.Timelines.GoogleCalendar
{
    /// <summary>
    /// The name the Google Calendar timeline type is registered under.
    /// </summary>
    public static class GoogleCalendarTimelineInfo
    {
        public const string Type = GoogleCalendarLoaderPlugin.TimelineTypeName;
    }
}
