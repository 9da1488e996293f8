using System.Reflection;

namespace Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager
{
    /// <summary>
    /// Describes the plug-in assembly that registered something (a timeline type, ...).
    /// </summary>
    public class PluginSpec
    {
        public PluginSpec(Assembly assembly)
        {
            Assembly = assembly;
            Name = assembly.GetName().Name;
        }

        public Assembly Assembly { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
