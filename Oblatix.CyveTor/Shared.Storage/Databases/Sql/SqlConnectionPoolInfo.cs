/*
 * Holds no members; an instance is passed to SqlConnectionInfo's constructor.
 */
namespace Shared.Storage.Databases.Sql
{
    public class SqlConnectionPoolInfo
    {
    }
}
