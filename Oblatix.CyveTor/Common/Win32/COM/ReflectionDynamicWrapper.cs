using System.Dynamic;
using System.Reflection;

namespace Oblatix.CyveTor.Common.Win32.COM
{
    /// <summary>
    /// Reads the members of an object late bound, through reflection: a COM object through its IDispatch, a managed
    /// object through its type. The values read come back as they are.
    /// </summary>
    public class ReflectionDynamicWrapper : DynamicObject
    {
        private readonly object _target;

        public ReflectionDynamicWrapper(object target)
        {
            _target = target;
        }

        public static object GetActiveObject(string progId)
        {
            return MarshalEx.GetActiveObject(progId);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = _target.GetType().InvokeMember(binder.Name, BindingFlags.GetProperty, null, _target, null);
            return true;
        }
    }
}
