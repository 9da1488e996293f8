/*
 * Lets plug-ins place a command type at a day view location, with an order.
 */
namespace Oblatix.CyveTor.Client.Main.Plugins
{
    public interface IDayCommandRegistry
    {
        void RegisterCommand<T>(TimelineCommandLocation location, int order = 0);
    }
}
