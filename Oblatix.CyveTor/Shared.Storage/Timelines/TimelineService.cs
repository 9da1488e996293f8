/*
 * Finds a timeline's schema by type name and pairs it with the change log key.
 */
using System;
using System.Linq;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
    public class TimelineService : ITimelineService
    {
        public Timeline GetTimeline(string changeLogKey, string typeName, string genericTypeName)
        {
            // Matches the type name exactly and with case first, then the generic name. For
            // example, type "X/Custom" with generic "CyveTor/Generic/Group" gets the Group schema;
            // if neither matches, it throws.
            var schema = ChangeLogSchemas.All.FirstOrDefault(s => s.Key == typeName)
                         ?? ChangeLogSchemas.All.FirstOrDefault(s => s.Key == genericTypeName)
                         ?? throw new InvalidOperationException($"No change log schema for timeline type '{typeName}' ({genericTypeName}).");

            return new Timeline(changeLogKey, schema);
        }
    }
}
