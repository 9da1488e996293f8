/*
 * Holds the state of one migration: a map from integer source server ids to string target server
 * ids, a map from integer source timeline ids to ViewTimeline objects, and an optional primary
 * source server id. Both maps are created empty and handed out by reference, so callers fill them
 * directly. The primary id is changed only through SetPrimaryServer, where null clears it.
 */
using System.Collections.Generic;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class MigrationInfo
    {
        private readonly Dictionary<int, string> sourceServerIdToTargetServerIdMap;
        public Dictionary<int, string> SourceServerIdToTargetServerIdMap => sourceServerIdToTargetServerIdMap;
        public int?                    PrimarySourceServerId             { get; private set; }

        private readonly Dictionary<int, ViewTimeline> sourceTimelineIdToTargetTimelineMap;
        public Dictionary<int, ViewTimeline> SourceTimelineIdToTargetTimelineMap => sourceTimelineIdToTargetTimelineMap;

        public MigrationInfo()
        {
            sourceTimelineIdToTargetTimelineMap = new Dictionary<int, ViewTimeline>();
            sourceServerIdToTargetServerIdMap   = new Dictionary<int, string>();
        }

        public void SetPrimaryServer(int? primarySourceServerId)
        {
            PrimarySourceServerId = primarySourceServerId;
        }
    }
}
