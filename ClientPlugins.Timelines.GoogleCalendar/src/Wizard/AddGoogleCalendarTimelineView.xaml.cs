/*
 * Code-behind for the Google Calendar wizard page; it only loads the markup defined for this
 * control.
 */
namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    using Oblatix.CyveTor.Client.Main.Views;

    public partial class AddGoogleCalendarTimelineView : ViewControl
    {
        public AddGoogleCalendarTimelineView()
        {
            InitializeComponent();
        }
    }
}
