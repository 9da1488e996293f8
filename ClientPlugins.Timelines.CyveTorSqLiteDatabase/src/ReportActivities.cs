using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Activities;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    /// <summary>The activities read of one report (timeline), by their ids.</summary>
    public class ReportActivities
    {
        public ReportActivities(Dictionary<int, Activity> activities)
        {
            Activities = activities;
        }

        public Dictionary<int, Activity> Activities { get; }
    }
}
