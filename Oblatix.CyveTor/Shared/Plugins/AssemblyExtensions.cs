using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Oblatix.CyveTor.Shared.Plugins
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The types of an assembly that can be loaded: a part's WPF views cannot be where WPF does not run, its other types can.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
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
