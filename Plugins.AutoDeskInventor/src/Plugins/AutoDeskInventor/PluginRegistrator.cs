/*
 * Hands the service registry an InventorRetriever to serve as the IDocumentRetreiver
 * implementation.
 */
namespace Plugins.AutoDeskInventor
{
    using Oblatix.CyveTor.Shared.Plugins;
    using CyveTor.Client.Tracker.EventTracking.Publishers
        .ApplicationTracking;

    [Plugin]
	public class PluginRegistrator
    {
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
			// Runs on every construction, creating a new retriever each time.
			serviceRegistry.RegisterInstance<IDocumentRetreiver>(new InventorRetriever());
		}
    }
}
