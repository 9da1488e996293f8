/*
 * An activity kind for several groups; its default display name function may be omitted.
 */
using System;

namespace Oblatix.CyveTor.Plugins.Activities
{
    public class MultipleGroupActivity : Activity
    {
        public MultipleGroupActivity(Func<Activity, string> getDefaultDisplayName = null) : base(getDefaultDisplayName)
        {
        }
    }
}
