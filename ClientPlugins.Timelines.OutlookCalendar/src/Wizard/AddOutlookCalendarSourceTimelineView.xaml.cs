/*
 * Code-behind of a ViewControl that only loads its XAML-defined layout in the constructor.
 */
using System.Windows.Controls;
using Oblatix.CyveTor.Client.Main.Views;

namespace ClientPlugins.Timelines.OutlookCalendar.Wizard
{
    public partial class AddOutlookCalendarSourceTimelineView : ViewControl
    {
        public AddOutlookCalendarSourceTimelineView()
        {
            InitializeComponent();
        }
    }
}
