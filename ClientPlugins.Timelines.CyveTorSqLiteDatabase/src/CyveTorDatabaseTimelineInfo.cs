// The database of a timeline's source address is the same as that of the older database file's timelines.
using CyveTorDatabaseInfo = ClientPlugins.Timelines.CyveTorDatabase.CyveTorDatabaseInfo;

using Oblatix.CyveTor.Common.Servers.Repositories;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    /// <summary>
    /// A timeline's source address: the database file, its protected password and the report id of the timeline, in
    /// the form of the older database file's timelines.
    /// </summary>
    public class CyveTorDatabaseTimelineInfo
    {
        public CyveTorDatabaseInfo Database { get; set; }
        public int ReportId { get; set; }

        public static CyveTorDatabaseTimelineInfo Parse(string sourceAddress, IPE ipe)
        {
            var info = CyveTorDatabase.CyveTorDatabaseTimelineInfo.Parse(sourceAddress, ipe);
            return new CyveTorDatabaseTimelineInfo { Database = info.Database, ReportId = info.TimelineId };
        }
    }
}
