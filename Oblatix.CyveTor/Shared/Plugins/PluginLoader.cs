using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace Oblatix.CyveTor.Shared.Plugins
{
    /// <summary>
    /// Finds the <see cref="PluginAttribute"/> classes of plug-in assemblies and builds each through the container,
    /// each with a <see cref="PluginContext"/> of its own assembly.
    /// </summary>
    public class PluginLoader
    {
        private readonly ServiceContainer _container;
        private readonly string _contentRoot;
        private readonly List<object> _plugins = new List<object>();

        public PluginLoader(ServiceContainer container, string contentRoot)
        {
            _container = container;
            _contentRoot = contentRoot;
        }

        public IReadOnlyList<object> Plugins => _plugins;

        public void Load(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                var spec = new PluginSpec(assembly);
                var context = new PluginContext(spec, Path.Combine(_contentRoot, spec.Name));

                var pluginTypes = GetLoadableTypes(assembly)
                    .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttribute<PluginAttribute>() != null)
                    .OrderBy(t => t.FullName);

                foreach (var pluginType in pluginTypes)
                {
                    _plugins.Add(_container.Build(pluginType, ConstructorParameter.Create(context)));
                }
            }
        }

        // A type whose base lies in an assembly that is not there (a WPF view, where WPF does not run) is left out.
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
