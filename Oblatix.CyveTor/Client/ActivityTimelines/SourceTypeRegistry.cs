/*
 * Collects what plug-ins register for each source type. Source types go into a list in
 * registration order, duplicates included. Loaders, updaters, fetchers and add-timeline factories
 * are kept in dictionaries keyed by source type name, where registering a name again replaces the
 * earlier entry. The read-only properties return these same collections, so later registrations
 * show through them.
 */
using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Views.DayView;

namespace Oblatix.CyveTor.Client.ActivityTimelines
{
    /// <summary>
    /// Holds the source types that the plug-ins register, and by source type name what loads, updates and searches their timelines.
    /// </summary>
    public class SourceTypeRegistry : ISourceTypeRegistry
    {
        private readonly List<SourceType> _sourceTypes = new List<SourceType>();
        private readonly Dictionary<string, IDayViewLoader> _dayViewLoaders = new Dictionary<string, IDayViewLoader>();
        private readonly Dictionary<string, IDayViewUpdater> _dayViewUpdaters = new Dictionary<string, IDayViewUpdater>();
        private readonly Dictionary<string, IActivityFetcher> _activityFetchers = new Dictionary<string, IActivityFetcher>();
        private readonly Dictionary<string, Func<object>> _addTimelineViewModelFactories = new Dictionary<string, Func<object>>();

        public IReadOnlyList<SourceType> SourceTypes => _sourceTypes;

        public IReadOnlyDictionary<string, IDayViewLoader> DayViewLoaders => _dayViewLoaders;

        public IReadOnlyDictionary<string, IDayViewUpdater> DayViewUpdaters => _dayViewUpdaters;

        public IReadOnlyDictionary<string, IActivityFetcher> ActivityFetchers => _activityFetchers;

        public IReadOnlyDictionary<string, Func<object>> AddTimelineViewModelFactories => _addTimelineViewModelFactories;

        public void RegisterSourceType(SourceType sourceType)
        {
            // Adding a type whose Name is already listed gives two entries.
            _sourceTypes.Add(sourceType);
        }

        public void RegisterDayViewLoader(string sourceTypeName, IDayViewLoader dayViewLoader)
        {
            // Indexer assignment overwrites any existing entry, and a null name throws
            // ArgumentNullException; the same holds for the other registration methods.
            _dayViewLoaders[sourceTypeName] = dayViewLoader;
        }

        public void RegisterDayViewUpdater(string sourceTypeName, IDayViewUpdater dayViewUpdater)
        {
            _dayViewUpdaters[sourceTypeName] = dayViewUpdater;
        }

        public void RegisterActivityFetcher(string sourceTypeName, IActivityFetcher activityFetcher)
        {
            _activityFetchers[sourceTypeName] = activityFetcher;
        }

        public void RegisterAddTimelineViewModelFactory(string sourceTypeName, Func<object> createViewModel)
        {
            _addTimelineViewModelFactories[sourceTypeName] = createViewModel;
        }
    }
}
