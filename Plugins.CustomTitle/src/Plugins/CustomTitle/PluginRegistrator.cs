using System;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace Plugins.CustomTitle
{
    [Plugin]
    public class PluginRegistrator
    {
        public PluginRegistrator(IServiceRegistry serviceRegistry, PluginContext pluginContext, GlobalAppSettings globalAppSettings)
        {
            // The common rules ship in the plug-in's content folder, the local ones lie in the data folder.
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new CustomTitleRetreiver(pluginContext.ContentDir, globalAppSettings.GetSnapshot().DataDirectory,
                new JumpListRecentFileRetriever(Environment.GetFolderPath(Environment.SpecialFolder.Recent))));
        }
    }
}
