/*
 * Lists Folder rows filtered by folder ids, timeline ids and an update time, each filter optional.
 * The With methods never change the current object; each returns a copy with one filter replaced,
 * so calls can be chained and a base query reused. Enumerate joins the filters that are set with
 * DbHelper.AddParam and maps rows to DbFolder.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbFolderQuery
    {
        public int[] TimelineIds { get; private set; }
        public int[] FolderIds { get; private set; }
        public int? UpdatedAfterTimestamp { get; private set; }

        public DbFolderQuery() { }

        /// <summary>
        /// Each id array is duplicated, so later changes to one query's array do not reach its
        /// copies.
        /// </summary>
        public DbFolderQuery(DbFolderQuery copyFrom)
        {
            TimelineIds = copyFrom.TimelineIds == null ? null : copyFrom.TimelineIds.ToArray();
            FolderIds = copyFrom.FolderIds == null ? null : copyFrom.FolderIds.ToArray();
            UpdatedAfterTimestamp = copyFrom.UpdatedAfterTimestamp;
        }

        /// <summary>
        /// The array is stored as given; passing null removes the timeline filter.
        /// </summary>
        public DbFolderQuery WithTimelineIds(params int[] timelineIds)
        {
            return new DbFolderQuery(this) { TimelineIds = timelineIds };
        }

        public DbFolderQuery WithFolderIds(params int[] folderIds)
        {
            return new DbFolderQuery(this) { FolderIds = folderIds };
        }

        public DbFolderQuery WithUpdatedAfterTimestamp(int? updatedAfterTimestamp)
        {
            return new DbFolderQuery(this) { UpdatedAfterTimestamp = updatedAfterTimestamp };
        }

        public IEnumerable<DbFolder> Enumerate(IDbConnection connection)
        {
            var hadAny = false;
            var sql = "select FolderId, TimelineId, DisplayName, Color, [Key], UpdatedTimestamp from Folder";
            var parms = new List<KeyValuePair<string, object>>();

            // Filters are added in the order folder ids, timeline ids, timestamp; AddParam puts '
            // where ' before the first one written and ' and ' before the rest, which is why
            // hadAny is set after each.
            if (FolderIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " FolderId in (" + string.Join(",", FolderIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }
            
            if (TimelineIds != null)
            {
                sql += DbHelper.AddParam(hadAny, " TimelineId in (" + string.Join(",", TimelineIds.Select(id => id.ToString()).ToArray()) + ")");
                hadAny = true;
            }

            // Only the timestamp goes through a parameter; for example, 250 returns folders
            // updated at 251 or later, not at 250.
            if (UpdatedAfterTimestamp != null)
            {
                sql += DbHelper.AddParam(hadAny, " UpdatedTimestamp > @UpdatedAfterTimestamp");
                parms.Add(new KeyValuePair<string, object>("@UpdatedAfterTimestamp", UpdatedAfterTimestamp));
                hadAny = true;
            }

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbFolder
                {
                    FolderId = x.Get<int>("FolderId"), 
                    TimelineId = x.Get<int>("TimelineId"), 
                    DisplayName = x.Get<string>("DisplayName"),
                    Color = x.Get<int>("Color"),
                    Key = x.Get<string>("Key"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                });
        }
    }
}
