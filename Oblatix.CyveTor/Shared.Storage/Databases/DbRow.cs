namespace Shared.Storage.Databases
{
    /// <summary>The values of a row, in the order of its columns.</summary>
    public class DbRow
    {
        public DbRow(object[] values)
        {
            Values = values;
        }

        public object[] Values { get; }

        public object this[int index] => Values[index];

        public static DbRow Create(params object[] values)
        {
            return new DbRow(values);
        }
    }
}
