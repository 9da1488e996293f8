using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Plugins
{
    public interface IActivityFetcher
    {
        /// <summary>The timeline's activities of the days from <paramref name="startDate"/> to <paramref name="endDate"/> (day numbers, both included), newest first, that match the query.</summary>
        IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData);
    }
}
