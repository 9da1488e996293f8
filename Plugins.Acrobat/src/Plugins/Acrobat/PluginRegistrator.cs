/*
 * When the loader builds this plug-in, its constructor adds an Acrobat document retriever to the
 * container.
 */
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using global::Oblatix.CyveTor.Shared.Plugins;

namespace Plugins.Acrobat
{
    [Plugin]
    public class PluginRegistrator
    {
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new AcrobatRetreiver());
        }
    }
}
