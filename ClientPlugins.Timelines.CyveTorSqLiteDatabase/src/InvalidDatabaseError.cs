/*
 * Names the two kinds of invalid database: an unsupported version or an invalid structure.
 */
using System.Dynamic;
using ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries;
using Oblatix.CyveTor.Common.Timelines;
using Oblatix.CyveTor.Shared.Database;


namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    enum InvalidDatabaseError
    {
        UnsupportedVersion,
        InvalidDatabaseStructure
    }
}
