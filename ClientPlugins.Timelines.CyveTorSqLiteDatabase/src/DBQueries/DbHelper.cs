/*
 * Returns a filter condition prefixed with " where " when it is the first one, and with " and "
 * otherwise.
 */
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public static class DbHelper
    {
        public static string AddParam(bool paramAlreadyAdded, string param)
        {
            return (paramAlreadyAdded ? " and " : " where ") + param;
        }
    }
}
