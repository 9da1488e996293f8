using System.Dynamic;
using ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries;
using Oblatix.CyveTor.Common.Synchronization;
using Oblatix.CyveTor.Common.Timelines;
using Oblatix.CyveTor.Common.Timelines.Groups;
using Oblatix.CyveTor.Shared.Database;
using SharedClasses;


namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    enum InvalidDatabaseError
    {
        UnsupportedVersion,
        InvalidDatabaseStructure
    }
}
