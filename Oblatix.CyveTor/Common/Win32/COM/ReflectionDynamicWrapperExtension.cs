namespace Oblatix.CyveTor.Common.Win32.COM
{
    /// <summary>Wraps an object in a <see cref="ReflectionDynamicWrapper"/> (one wrapper, under its three names).</summary>
    public static class ReflectionDynamicWrapperExtension
    {
        public static dynamic AsReflectionDynamic(this object target)
        {
            return target as ReflectionDynamicWrapper ?? new ReflectionDynamicWrapper(target);
        }

        public static dynamic AsDynamic(this object target)
        {
            return AsReflectionDynamic(target);
        }

        public static dynamic AsDynamicWrapper(this object target)
        {
            return AsReflectionDynamic(target);
        }
    }
}
