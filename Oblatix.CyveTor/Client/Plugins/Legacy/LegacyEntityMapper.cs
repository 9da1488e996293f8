/*
 * Turns rows read from an older database into timeline entities. Each method asks a factory for a
 * new object and copies the row's values onto it. Groups, group lists, activities and folders are
 * created for the given timeline, and timelines are created for the given type name. Since the
 * entity methods take the timeline, folder and group objects, a timeline must exist before its
 * entities, and a folder or group before whatever refers to it.
 */
using System;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Plugins.Legacy
{
    /// <summary>
    /// Makes the timelines' entities of the rows of an older database, through the factories of the timeline types.
    /// An entity's source id is the one given, else its id in that database.
    /// </summary>
    public class LegacyEntityMapper
    {
        /// <summary>
        /// In the client container, both factories resolve to the same timeline type registry.
        /// </summary>
        private readonly ITimelineFactory _timelineFactory;
        private readonly ITimelineEntityFactory _timelineEntityFactory;

        public LegacyEntityMapper(ITimelineFactory timelineFactory, ITimelineEntityFactory timelineEntityFactory)
        {
            _timelineFactory = timelineFactory;
            _timelineEntityFactory = timelineEntityFactory;
        }

        public Group CreateGroup(int groupId, string sourceId, string key, string displayName, int color, bool skipColor, byte[] icon16, byte[] icon32, string textData, Folder folder, Timeline timeline, bool deleteWhenNotUsed, int updatedTimestamp)
        {
            var group = _timelineEntityFactory.Create<Group>(timeline);
            group.GroupId = groupId;
            // With a groupId of 42 and a null sourceId, the group's SourceId is "42".
            group.SourceId = sourceId ?? groupId.ToString();
            group.Key = key;
            group.DisplayName = displayName;
            group.Color = color;
            group.Icon16 = icon16;
            group.Folder = folder;
            return group;
        }

        public GroupList CreateGroupList(int groupListId, string sourceId, int? color, bool deleteWhenNotUsed, Group[] groups, Timeline timeline, int updatedTimestamp)
        {
            var groupList = _timelineEntityFactory.Create<GroupList>(timeline);
            groupList.GroupListId = groupListId;
            groupList.SourceId = sourceId ?? groupListId.ToString();
            // A group list without a colour gets 0.
            groupList.Color = color ?? 0;
            groupList.Groups = groups;
            return groupList;
        }

        public Activity CreateActivity(int activityId, string sourceId, DateTimeOffset startTime, DateTimeOffset endTime, string displayName, string additionalData, Timeline timeline, Group group, GroupList groupList, bool? isActive, int updatedTimestamp)
        {
            var activity = _timelineEntityFactory.Create<Activity>(timeline);
            activity.ActivityId = activityId;
            activity.SourceId = sourceId ?? activityId.ToString();
            // LocalDateTime converts each time to this machine's time zone and drops the offset;
            // for example, 09:00+02:00 read on a UTC machine becomes 07:00.
            activity.StartTime = startTime.LocalDateTime;
            activity.EndTime = endTime.LocalDateTime;
            activity.DisplayName = displayName;
            activity.AdditionalData = additionalData;
            activity.Group = group;
            activity.GroupList = groupList;
            // Without a value, IsActive keeps whatever the factory set.
            if (isActive.HasValue)
            {
                activity.IsActive = isActive.Value;
            }

            return activity;
        }

        public Folder CreateFolder(int folderId, string sourceId, string key, string displayName, int color, Timeline timeline, int updatedTimestamp)
        {
            var folder = _timelineEntityFactory.Create<Folder>(timeline);
            folder.FolderId = folderId;
            folder.SourceId = sourceId ?? folderId.ToString();
            folder.Key = key;
            folder.DisplayName = displayName;
            folder.Color = color;
            return folder;
        }

        public Timeline CreateTimeline(int timelineId, string typeName, string genericTypeName, string sourceTypeName, string displayName, string sourceAddress, int updateInterval, int displayOrder)
        {
            // Each timeline is created at the current schema version for its type name and then
            // filled from the row.
            var timeline = _timelineFactory.Create(Timeline.CurrentSchemaVersion, typeName);
            timeline.TimelineId = timelineId;
            timeline.SourceTypeName = sourceTypeName;
            timeline.DisplayName = displayName;
            timeline.SourceAddress = sourceAddress;
            // The interval is given in seconds, so 300 becomes a TimeSpan of five minutes.
            timeline.UpdateInterval = TimeSpan.FromSeconds(updateInterval);
            timeline.DisplayOrder = displayOrder;
            return timeline;
        }
    }
}
