/*
 * Extension methods turn database row objects into plugin model objects through
 * LegacyEntityMapper, copying row fields positionally into its factory methods. Foreign keys such
 * as TimelineId, FolderId, GroupId and GroupListId are resolved by indexing dictionaries of
 * already built objects, so callers must build timelines first, then folders, groups, group lists
 * and finally activities. An id absent from its dictionary throws KeyNotFoundException rather than
 * yielding null. Group, group list, activity and folder creation pass null as the second mapper
 * argument.
 */
using Oblatix.CyveTor.Client.Plugins.Legacy;
using ClientPlugins.Timelines.CyveTorDatabase.DBQueries;
using Oblatix.CyveTor.Plugins.Timelines;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Shared.Helpers;
using Timeline = Oblatix.CyveTor.Plugins.Timelines.Timeline;

namespace ClientPlugins.Timelines.CyveTorDatabase
{
    public static class LegacyEntityMapperExtensions
    {
        /// <summary>
        /// FolderId is optional, giving a null folder when absent, but TimelineId must always be
        /// present in the timelines dictionary.
        /// </summary>
        public static Oblatix.CyveTor.Plugins.Groups.Group CreateGroup(this LegacyEntityMapper legacyEntityMapper, DbGroup dbGroup, Dictionary<int, Timeline> timelines, Dictionary<int, Oblatix.CyveTor.Plugins.Folders.Folder> folders)
        {
            return legacyEntityMapper.CreateGroup(
                dbGroup.GroupId,
                null,
                dbGroup.Key,
                dbGroup.DisplayName,
                dbGroup.Color,
                dbGroup.SkipColor,
                dbGroup.Icon16,
                dbGroup.Icon32,
                dbGroup.TextData,
                dbGroup.FolderId.HasValue ? folders[dbGroup.FolderId.Value] : null,
                timelines[dbGroup.TimelineId],
                dbGroup.DeleteWhenNotUsed,
                dbGroup.UpdatedTimestamp);
        }

        /// <summary>
        /// Items are mapped in enumeration order, each GroupId looked up in groups; null items give
        /// an empty array, and a GroupId repeated in two items yields the same Group twice.
        /// </summary>
        public static Oblatix.CyveTor.Plugins.GroupLists.GroupList CreateGroupList(this LegacyEntityMapper legacyEntityMapper, DbGroupList dbGroupList, IEnumerable<DbGroupListItem> dbGroupListItems, Dictionary<int, Timeline> timelines, Dictionary<int, Oblatix.CyveTor.Plugins.Groups.Group> groups)
        {
            return legacyEntityMapper.CreateGroupList(
                dbGroupList.GroupListId,
                null,
                dbGroupList.Color,
                dbGroupList.DeleteWhenNotUsed,
                dbGroupListItems?.Select(gli => groups[gli.GroupId]).ToArray() ?? new Oblatix.CyveTor.Plugins.Groups.Group[] { },
                timelines[dbGroupList.TimelineId],
                dbGroupList.UpdatedTimestamp);
        }

        /// <summary>
        /// Start and end are each combined from a local and a UTC value by SharedDateTimeHelper;
        /// GroupId and GroupListId are both optional and map to null when absent, and one argument
        /// is always passed as default.
        /// </summary>
        public static Oblatix.CyveTor.Plugins.Activities.Activity CreateActivity(this LegacyEntityMapper legacyEntityMapper, DbActivity dbActivity, Dictionary<int, Timeline> timelines, Dictionary<int, Oblatix.CyveTor.Plugins.Groups.Group> groups, Dictionary<int, Oblatix.CyveTor.Plugins.GroupLists.GroupList> groupLists)
        {
            return legacyEntityMapper.CreateActivity(
                dbActivity.ActivityId,
                null,
                SharedDateTimeHelper.CreateDateTimeOffset(dbActivity.StartLocalTime, dbActivity.StartUtcTime),
                SharedDateTimeHelper.CreateDateTimeOffset(dbActivity.EndLocalTime, dbActivity.EndUtcTime),
                dbActivity.DisplayName,
                dbActivity.TextData,
                timelines[dbActivity.TimelineId],
                dbActivity.GroupId.HasValue ? groups[dbActivity.GroupId.Value] : null,
                dbActivity.GroupListId.HasValue ? groupLists[dbActivity.GroupListId.Value] : null,
                default,
                dbActivity.UpdatedTimestamp);
        }

        /// <summary>
        /// Folders depend only on timelines, so they can be built before groups, which look them up
        /// by FolderId.
        /// </summary>
        public static Oblatix.CyveTor.Plugins.Folders.Folder CreateFolder(this LegacyEntityMapper legacyEntityMapper, DbFolder dbFolder, Dictionary<int, Timeline> timelines)
        {
            return legacyEntityMapper.CreateFolder(
                dbFolder.FolderId,
                null,
                dbFolder.Key,
                dbFolder.DisplayName,
                dbFolder.Color,
                timelines[dbFolder.TimelineId],
                dbFolder.UpdatedTimestamp);
        }

        /// <summary>
        /// Needs no lookups, which makes timelines the first entities to build and the source of
        /// every other method's timelines dictionary.
        /// </summary>
        public static Timeline CreateTimeline(this LegacyEntityMapper legacyEntityMapper, DbTimeline dbTimeline)
        {
            return legacyEntityMapper.CreateTimeline(
                dbTimeline.TimelineId,
                dbTimeline.TypeName,
                dbTimeline.GenericTypeName,
                dbTimeline.SourceTypeName,
                dbTimeline.DisplayName,
                dbTimeline.SourceAddress,
                dbTimeline.UpdateInterval,
                dbTimeline.DisplayOrder);
        }

        /// <summary>
        /// The mapper instance is not used; the row is copied field for field into a new
        /// DeletedEntity.
        /// </summary>
        public static DeletedEntity CreateDeletedEntity(this LegacyEntityMapper legacyEntityMapper, DbDeletedEntity dbDeletedEntity)
        {
            return new DeletedEntity()
            {
                DeletedEntityId = dbDeletedEntity.DeletedEntityId,
                TimelineId = dbDeletedEntity.TimelineId,
                EntityType = dbDeletedEntity.EntityType,
                EntityId = dbDeletedEntity.EntityId,
                Key = dbDeletedEntity.Key,
                DeletedTimestamp = dbDeletedEntity.DeletedTimestamp
            };
        }
    }
}
