using Oblatix.CyveTor.Shared.Plugins;

namespace Plugins.Visio
{
    [Plugin]
    public class PluginRegistrator
    {
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.RegisterInstance(VisioRetriever.GetDocumentRetriever());            
        }        
    }
}
