/*
 * Registers one VisioRetriever as an IDocumentRetreiver in the service registry when the plug-in
 * is constructed.
 */
using Oblatix.CyveTor.Shared.Plugins;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Visio
{
    [Plugin]
    public class PluginRegistrator
    {
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new VisioRetriever());            
        }        
    }
}
