/*
 * Holds one Registry row: a key, its value as text, and the UTC time it was last updated.
 */
using System;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries
{
    public class DbRegistry
    {
        public string? RegistryKey { get; set; }
        public string? Value { get; set; }
        public DateTime UpdatedUtcTime { get; set; }

        public DbRegistry()
        {
        }
    }
}
