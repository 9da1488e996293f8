/*
 * Adds the SmartSelectionViewModel toolbar group with 100, lower than the 200 and 300 that the tag
 * and default plugins use for their groups.
 */
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Plugins.SmartSelection;
using Oblatix.CyveTor.Shared.Plugins;

namespace ClientPlugins.Core
{
    [Plugin]
    public class SmartSelectionPlugin
    {
        public SmartSelectionPlugin(IDayToolbarRegistry dayToolbarRegistry)
        {
            dayToolbarRegistry.RegisterToolbarGroup<SmartSelectionViewModel>(100);
        }
    }
}
