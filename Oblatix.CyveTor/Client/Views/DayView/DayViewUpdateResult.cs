/*
 * Holds what an update found for one timeline: the entities of each kind changed after the
 * requested timestamp, the ids of deleted ones, and the timestamp for the next update. The
 * constructor only stores what it is given, with no checks.
 */
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Client.Views.DayView
{
    public class DayViewUpdateResult
    {
        public DayViewUpdateResult(Activity[] updatedActivities, string[] deletedActivityIds, Group[] updatedGroups, string[] deletedGroupIds, GroupList[] updatedGroupLists, string[] deletedGroupListIds, Folder[] updatedFolders, string[] deletedFolderIds, object timestamp)
        {
            UpdatedActivities = updatedActivities;
            DeletedActivityIds = deletedActivityIds;
            UpdatedGroups = updatedGroups;
            DeletedGroupIds = deletedGroupIds;
            UpdatedGroupLists = updatedGroupLists;
            DeletedGroupListIds = deletedGroupListIds;
            UpdatedFolders = updatedFolders;
            DeletedFolderIds = deletedFolderIds;
            Timestamp = timestamp;
        }

        public Activity[] UpdatedActivities { get; }

        public string[] DeletedActivityIds { get; }

        public Group[] UpdatedGroups { get; }

        public string[] DeletedGroupIds { get; }

        public GroupList[] UpdatedGroupLists { get; }

        public string[] DeletedGroupListIds { get; }

        public Folder[] UpdatedFolders { get; }

        public string[] DeletedFolderIds { get; }

        /// <summary>
        /// The caller passes this back as the next update's timestamp; for local timelines it is an
        /// int change position.
        /// </summary>
        public object Timestamp { get; }
    }
}
