using System.Windows.Media;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    /// <summary>
    /// A calendar of the Google account, as the wizard lists it to be chosen.
    /// </summary>
    public class GoogleCalendarListItem
    {
        public bool IsChecked { get; set; }

        public string Id { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public Brush BackgroundColor { get; set; }
    }
}
