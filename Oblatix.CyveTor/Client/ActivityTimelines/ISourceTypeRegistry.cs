using System;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Views.DayView;

namespace Oblatix.CyveTor.Client.ActivityTimelines
{
    public interface ISourceTypeRegistry
    {
        void RegisterSourceType(SourceType sourceType);

        void RegisterDayViewLoader(string sourceTypeName, IDayViewLoader dayViewLoader);

        void RegisterDayViewUpdater(string sourceTypeName, IDayViewUpdater dayViewUpdater);

        void RegisterActivityFetcher(string sourceTypeName, IActivityFetcher activityFetcher);

        /// <summary>Registers what builds the view model of the wizard that adds a timeline of the source type.</summary>
        void RegisterAddTimelineViewModelFactory(string sourceTypeName, Func<object> createViewModel);
    }
}
