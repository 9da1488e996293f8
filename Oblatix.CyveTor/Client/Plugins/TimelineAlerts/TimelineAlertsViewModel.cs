// The day view's timeline alerts toolbar group. The day view is the WPF client window, which is not part of this
// repository: here the view model only exists so that a plug-in can register it.
namespace Oblatix.CyveTor.Client.Plugins.TimelineAlerts
{
    public class TimelineAlertsViewModel { }
}
