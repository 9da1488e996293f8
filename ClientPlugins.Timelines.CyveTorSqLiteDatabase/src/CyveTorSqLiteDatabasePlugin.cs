/*
 * When constructed, registers the SQLite CyveTorDatabaseActivityFetcher, built through the object
 * builder, as the activity fetcher for source type name "CyveTor/CyveTorSqLiteDatabase".
 */
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    [Plugin]
    public class CyveTorSqLiteDatabasePlugin
    {
        public const string SourceTypeName = "CyveTor/CyveTorSqLiteDatabase";

        public CyveTorSqLiteDatabasePlugin(ISourceTypeRegistry sourceTypeRegistry, IObjectBuilder objectBuilder)
        {
            sourceTypeRegistry.RegisterActivityFetcher(SourceTypeName, objectBuilder.Build<CyveTorDatabaseActivityFetcher>());
        }
    }
}
