using System.IO;
using System.Reflection;
using Oblatix.CyveTor.Client;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.Plugins;

namespace CyveTor.Tests.Plugins
{
    /// <summary>Builds the client's container and loads the given plug-in assemblies, as the plug-in host does.</summary>
    public static class PluginHostFixture
    {
        public static ServiceContainer Load(string dataDirectory, params Assembly[] assemblies)
        {
            var container = ClientServices.CreateContainer(new GlobalAppSettings(dataDirectory, null));
            new PluginLoader(container, Path.Combine(dataDirectory ?? Path.GetTempPath(), "Plugins")).Load(assemblies);
            return container;
        }
    }
}
