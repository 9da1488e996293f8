/*
 * Code-behind for the wizard page; the constructor just builds the layout defined in XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Oblatix.CyveTor.Client.Main.Views;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    /// <summary>
    /// Interaction logic for AddExchangeCalendarSourceTimelineView.xaml
    /// </summary>
    public partial class AddExchangeCalendarSourceTimelineView : ViewControl
    {
        public AddExchangeCalendarSourceTimelineView()
        {
            InitializeComponent();
        }
    }
}
