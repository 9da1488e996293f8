/*
 * A table name with its columns in order; the values of InsertAsync rows follow this order.
 */
namespace Shared.Storage.Databases.Sql
{
    public class SqlTable
    {
        public SqlTable(string name, params string[] columns)
        {
            Name = name;
            Columns = columns;
        }

        public string Name { get; }

        public string[] Columns { get; }
    }
}
