// The day view's tag toolbar items; see TimelineAlertsViewModel.cs.
namespace Oblatix.CyveTor.Client.Plugins.Tags
{
    public class AddTagViewModel { }

    public class StopWatchViewModel { }
}
