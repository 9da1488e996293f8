/*
 * A named value bound into a SQL statement; Create is shorthand for the constructor, and both keep
 * the value as given.
 */
namespace Shared.Storage.Databases
{
    public class DbQueryParameter
    {
        public DbQueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public static DbQueryParameter Create(string name, object value)
        {
            return new DbQueryParameter(name, value);
        }
    }
}
