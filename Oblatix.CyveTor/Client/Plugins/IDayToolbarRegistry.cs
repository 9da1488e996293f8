/*
 * Lets plug-ins add toolbar groups, and commands placed in named groups, each with an order.
 */
namespace Oblatix.CyveTor.Client.Plugins
{
    public interface IDayToolbarRegistry
    {
        void RegisterToolbarGroup<T>(int order);

        void RegisterToolbarCommand<T>(string groupName, int order);
    }
}
