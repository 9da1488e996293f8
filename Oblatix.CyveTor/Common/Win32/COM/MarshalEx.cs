using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Oblatix.CyveTor.Shared.Plugins;

namespace Oblatix.CyveTor.Common.Win32.COM
{
    /// <summary>
    /// Reaches a running program by its ProgID: through COM on Windows; elsewhere, where there is no COM, through
    /// the class of a loaded assembly that carries the ProgID (a stand-in of the program).
    /// </summary>
    public static class MarshalEx
    {
        private const int MK_E_UNAVAILABLE = unchecked((int)0x800401E3);

        public static object GetActiveObject(string progId)
        {
            if (OperatingSystem.IsWindows())
            {
                CLSIDFromProgID(progId, out var clsid);
                GetActiveObject(ref clsid, IntPtr.Zero, out var runningObject);
                return runningObject;
            }

            var type = FindProgIdType(progId) ?? throw new COMException($"No program of the ProgID '{progId}' is running.", MK_E_UNAVAILABLE);
            return Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>The class of a loaded assembly that carries the ProgID, or null.</summary>
        public static Type FindProgIdType(string progId)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetLoadableTypes().Where(t => t.IsPublic))
                .FirstOrDefault(t => string.Equals(t.GetCustomAttribute<ProgIdAttribute>()?.Value, progId, StringComparison.OrdinalIgnoreCase));
        }

        [DllImport("ole32.dll", PreserveSig = false)]
        private static extern void CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        private static extern void GetActiveObject(ref Guid clsid, IntPtr reserved, [MarshalAs(UnmanagedType.IUnknown)] out object runningObject);
    }
}
