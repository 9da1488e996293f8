/*
 * Turns a fetched TimelineDto into the client's Activity and Group entities for one Timeline at a
 * time. SetTimeline must be called first: it stores the target timeline and DTO and clears the
 * cached results, so one instance can be reused for each fetch. The first read of Activities
 * builds every activity, and each activity's group lookup builds the Groups dictionary and, when
 * needed, a shared default group. Later reads return the same cached objects until the next
 * SetTimeline.
 */
using ClientPlugins.Timelines.WebSource.Dto;
using Oblatix.CyveTor.Client.Main.Logic;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ClientPlugins.Timelines.WebSource
{
    public class TimelineDtoTranslator
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private Timeline _timeline;
        private TimelineDto _timelineDto;
        /// <summary>
        /// Lazily filled caches, where null means not yet built for the current DTO.
        /// </summary>
        private Dictionary<string, Activity> _activities;
        private Dictionary<string, Group> _groups;
        private Group _defaultGroup;

        public TimelineDtoTranslator(ITimelineEntityFactory timelineEntityFactory)
        {
            _timelineEntityFactory = timelineEntityFactory;
        }

        public void SetTimeline(Timeline timeline, TimelineDto timelineDto)
        {
            _timeline = timeline;
            _timelineDto = timelineDto;
            _activities = null;
            _groups = null;
            _defaultGroup = null;
        }

        /// <summary>
        /// Keys are freshly generated GUID strings rather than anything from the DTO; a null
        /// Activities list yields an empty dictionary, not null.
        /// </summary>
        public Dictionary<string, Activity> Activities => _activities ?? (_activities =
                                                              _timelineDto.Activities != null
                                                                  ? _timelineDto.Activities
                                                                      .Select(CreateActivity)
                                                                      .ToDictionary(a => a.SourceId)
                                                                  : new Dictionary<string, Activity>());

        private Activity CreateActivity(ActivityDto activityDto)
        {
            var activity = _timelineEntityFactory.Create<Activity>(_timeline);
            activity.SourceId = Guid.NewGuid().ToString();
            activity.DisplayName = activityDto.DisplayName;
            // A null or empty GroupId puts the activity in the default group; any other value must
            // equal the GroupId of one of the DTO's groups, because the indexer throws
            // KeyNotFoundException for an unknown key.
            activity.Group = string.IsNullOrEmpty(activityDto.GroupId) ? DefaultGroup : Groups[activityDto.GroupId];
            activity.StartTime = activityDto.StartTime;
            activity.EndTime = activityDto.EndTime;
            activity.AdditionalData = activityDto.AdditionalData;
            // A missing IsActive counts as active.
            activity.IsActive = activityDto.IsActive ?? true;
            return activity;
        }

        /// <summary>
        /// Keyed by each group DTO's GroupId, so two groups with the same id make ToDictionary
        /// throw ArgumentException.
        /// </summary>
        public Dictionary<string, Group> Groups => _groups ?? (_groups =
                                                      _timelineDto.Groups != null
                                                          ? _timelineDto.Groups
                                                              .Select(CreateGroup)
                                                              .ToDictionary(g => g.SourceId)
                                                          : new Dictionary<string, Group>());

        /// <summary>
        /// Created at most once per SetTimeline and only when some activity has no GroupId, so if
        /// every activity names a group, no default group is made.
        /// </summary>
        private Group DefaultGroup => _defaultGroup ?? (_defaultGroup = CreateGroup(null));

        private Group CreateGroup(GroupDto groupDto)
        {
            var group = _timelineEntityFactory.Create<Group>(_timeline);
            if (groupDto == null)
            {
                group.SourceId = "CyveTor/Group/AllActivities";
                group.DisplayName = null;
                group.DisplayKey = group.DisplayName;
                // The default group has no name and takes the timeline-level colour.
                group.Color = ToColor(_timelineDto.Color);
            }
            else
            {
                group.SourceId = groupDto.GroupId;
                group.DisplayName = groupDto.DisplayName;
                group.DisplayKey = groupDto.DisplayKey ?? group.DisplayName;
                // A group without its own colour falls back to the timeline's colour, and ToColor
                // turns an empty result into black.
                group.Color = ToColor(string.IsNullOrEmpty(groupDto.Color) ? _timelineDto.Color : groupDto.Color);
                // Icon16 arrives as Base64 text; malformed text makes Convert.FromBase64String
                // throw FormatException.
                group.Icon16 = string.IsNullOrEmpty(groupDto.Icon16) ? null : Convert.FromBase64String(groupDto.Icon16);
            }
            return group;
        }

        private static int ToColor(string color)
        {
            return string.IsNullOrEmpty(color) ? ClientColorHelper.ToArgb(Colors.Black) : ColorHelper.ToRgb(color);
        }
    }
}
