using System;

namespace Oblatix.CyveTor.Shared.Plugins
{
    /// <summary>
    /// Marks a class that the plug-in loader builds through the container when it loads the class's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PluginAttribute : Attribute
    {
    }
}
