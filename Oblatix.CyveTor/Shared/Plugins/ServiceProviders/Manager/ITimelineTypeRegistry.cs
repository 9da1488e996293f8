/*
 * Lets plug-ins register timeline types, along with factories that make the timeline and entity
 * objects for a type name.
 */
using System;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager
{
    public interface ITimelineTypeRegistry
    {
        void RegisterTimeline(TimelineType timelineType);

        void RegisterTimelineFactory<T>(string timelineTypeName, Func<T> factory) where T : Timeline;

        void RegisterTimelineEntityFactory<T>(string timelineTypeName, Func<T> factory) where T : TimelineEntity;
    }
}
