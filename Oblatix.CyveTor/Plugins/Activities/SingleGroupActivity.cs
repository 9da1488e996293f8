/*
 * An activity kind for one group; its default display name function may be omitted.
 */
using System;

namespace Oblatix.CyveTor.Plugins.Activities
{
    public class SingleGroupActivity : Activity
    {
        public SingleGroupActivity(Func<Activity, string> getDefaultDisplayName = null) : base(getDefaultDisplayName)
        {
        }
    }
}
