using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    public class LocalActivityFetcher : IActivityFetcher
    {
        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            throw new NotSupportedException("The local source is not written yet.");
        }
    }
}
