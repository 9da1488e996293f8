/*
 * An activity read from the source database. The constructor sets its id, key, kind, component
 * count, source, timeline and guid, and these cannot change afterwards. The group ids, local start
 * and end times, title and text data are settable later and may stay null when the source has
 * none.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceActivity
	{
		public SourceActivity(int activityId, string key, SourceActivityType activityType, int componentCount, SourceActivitySource source, int timelineId, string guid)
		{
			ActivityId = activityId;
			Key = key;
			Type = activityType;
			ComponentCount = componentCount;
			Source = source;
			TimelineId = timelineId;
			Guid = guid;
		}

		public int ActivityId { get; }
		public string Key { get; }
		public SourceActivityType Type { get; }
		public int ComponentCount { get; }
		public SourceActivitySource Source { get; }
		public int TimelineId { get; }
		public string Guid { get; }
		public int? GroupId { get; set; }
		public int? GroupListId { get; set; }
		public DateTime? StartLocalTime { get; set; }
		public DateTime? EndLocalTime { get; set; }
		public string Title { get; set; }
		public string TextData { get; set; }
	}
}
