/*
 * Reads every row of the Registry table into DbRegistry objects, with no filter or sort.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbRegistryQuery
    {
        public DbRegistryQuery()
        {
        }

        public IEnumerable<DbRegistry> GetRegistries(IDbConnection connection)
        {
            var sql = "SELECT [RegistryKey], [Value], [Timestamp], [UpdatedUtcTime] FROM [Registry]";

            // Each row's key, value and UTC update time go into a new DbRegistry as the sequence
            // is iterated.
            return connection.Enumerate(sql)
                .Select(x => new DbRegistry
                {
                    RegistryKey = x.Get<string>("RegistryKey"),
                    Value = x.Get<string>("Value"),
                    UpdatedUtcTime = x.Get<DateTime>("UpdatedUtcTime")
                });
        }
    }
}
