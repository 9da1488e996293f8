using System;

namespace Oblatix.CyveTor.Shared.ObjectBuilding
{
    /// <summary>
    /// A value handed to a constructor parameter of its type when an object is built.
    /// </summary>
    public class ConstructorParameter
    {
        private ConstructorParameter(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public Type Type { get; }

        public object Value { get; }

        public static ConstructorParameter Create<T>(T value)
        {
            return new ConstructorParameter(typeof(T), value);
        }
    }
}
