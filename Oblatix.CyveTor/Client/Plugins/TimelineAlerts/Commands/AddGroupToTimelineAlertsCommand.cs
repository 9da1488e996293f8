// A day view command; see DefaultCommands.cs.
namespace Oblatix.CyveTor.Client.Plugins.TimelineAlerts.Commands
{
    public class AddGroupToTimelineAlertsCommand { }
}
