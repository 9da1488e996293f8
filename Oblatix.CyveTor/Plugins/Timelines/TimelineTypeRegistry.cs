/*
 * Timeline types are kept in a list, timeline factories by type name, and entity factories per
 * type name as an ordered list of entity type and factory. Registration has to come before
 * creation: a name with no timeline factory gets a plain Timeline, and Create<T> takes the first
 * registered entity factory whose type fits T, falling back to reflection when a concrete T has
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace Oblatix.CyveTor.Plugins.Timelines
{
    /// <summary>
    /// Holds the timeline types that the plug-ins register, and creates their timelines and entities.
    /// </summary>
    public class TimelineTypeRegistry : ITimelineTypeRegistry, ITimelineFactory, ITimelineEntityFactory
    {
        private readonly List<TimelineType> _timelineTypes = new List<TimelineType>();
        private readonly Dictionary<string, Func<Timeline>> _timelineFactories = new Dictionary<string, Func<Timeline>>();
        private readonly Dictionary<string, List<KeyValuePair<Type, Func<TimelineEntity>>>> _entityFactories = new Dictionary<string, List<KeyValuePair<Type, Func<TimelineEntity>>>>();

        public IReadOnlyList<TimelineType> TimelineTypes => _timelineTypes;

        public void RegisterTimeline(TimelineType timelineType)
        {
            _timelineTypes.Add(timelineType);
        }

        public void RegisterTimelineFactory<T>(string timelineTypeName, Func<T> factory) where T : Timeline
        {
            // A second factory for the same name replaces the first.
            _timelineFactories[timelineTypeName] = factory;
        }

        public void RegisterTimelineEntityFactory<T>(string timelineTypeName, Func<T> factory) where T : TimelineEntity
        {
            if (!_entityFactories.TryGetValue(timelineTypeName, out var factories))
            {
                _entityFactories[timelineTypeName] = factories = new List<KeyValuePair<Type, Func<TimelineEntity>>>();
            }

            factories.Add(new KeyValuePair<Type, Func<TimelineEntity>>(typeof(T), factory));
        }

        /// <summary>The entity types that the given timeline type's factories create, in the order registered.</summary>
        public IEnumerable<Type> GetEntityTypes(string timelineTypeName)
        {
            return _entityFactories.TryGetValue(timelineTypeName, out var factories) ? factories.Select(f => f.Key) : Enumerable.Empty<Type>();
        }

        public TimelineType GetTimelineType(string timelineTypeName)
        {
            // The last match is taken, so a type registered again under the same name is the one
            // found; null when there is none.
            return _timelineTypes.LastOrDefault(t => t.Name == timelineTypeName);
        }

        public Timeline Create(string schemaVersion, string timelineTypeName)
        {
            if (_timelineFactories.TryGetValue(timelineTypeName, out var factory))
            {
                return factory();
            }

            // With no factory, a plain Timeline is made whose type may be null; both type names
            // are the given name, and its display name comes from the type, or is null without
            // one.
            return new Timeline(GetTimelineType(timelineTypeName), timelineTypeName, timelineTypeName, t => t.TimelineType?.GetDefaultDisplayName());
        }

        public T Create<T>(Timeline timeline) where T : TimelineEntity
        {
            // A timeline with no type still finds its factories through its TypeName.
            var timelineTypeName = timeline.TimelineType?.Name ?? timeline.TypeName;
            // The first factory whose type is T or derives from it wins: with DocumentGroup
            // registered under a name, Create<Group> on that timeline gives a DocumentGroup.
            var factory = _entityFactories.TryGetValue(timelineTypeName, out var factories)
                ? factories.FirstOrDefault(f => typeof(T).IsAssignableFrom(f.Key)).Value
                : null;

            if (factory == null && typeof(T).IsAbstract)
            {
                throw new InvalidOperationException($"The timeline type '{timelineTypeName}' has no factory of {typeof(T).Name}.");
            }

            // Either way, the new entity is tied to the timeline it was made for.
            var entity = factory != null ? (T)factory() : CreateWithDefaults<T>();
            entity.Timeline = timeline;
            return entity;
        }

        private static T CreateWithDefaults<T>()
        {
            // Takes the public constructor with the fewest parameters and passes null for each, so
            // a ComputerUsageGroup made this way has no default display name function.
            var constructor = typeof(T).GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            return (T)constructor.Invoke(new object[constructor.GetParameters().Length]);
        }
    }
}
