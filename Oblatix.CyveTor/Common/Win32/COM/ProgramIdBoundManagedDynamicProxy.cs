namespace Oblatix.CyveTor.Common.Win32.COM
{
    /// <summary>The running program of a ProgID, its members read late bound.</summary>
    public class ProgramIdBoundManagedDynamicProxy : ReflectionDynamicWrapper
    {
        public ProgramIdBoundManagedDynamicProxy(string progId) : base(MarshalEx.GetActiveObject(progId))
        {
        }
    }
}
