// The day view's smart selection toolbar group; see TimelineAlertsViewModel.cs.
namespace Oblatix.CyveTor.Client.Plugins.SmartSelection
{
    public class SmartSelectionViewModel { }
}
