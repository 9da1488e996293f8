/*
 * Prefixes a condition with ' where ' if it is first, else with ' and '.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public static class DbHelper
    {
        public static string AddParam(bool paramAlreadyAdded, string param)
        {
            return (paramAlreadyAdded ? " and " : " where ") + param;
        }
    }
}
