/*
 * The tag timeline's activity of several groups, which takes its default display name function at
 * construction.
 */
using System;
using Oblatix.CyveTor.Plugins.Activities;

namespace Oblatix.CyveTor.Plugins.Timelines.Tags
{
    public class TagActivity : MultipleGroupActivity
    {
        public TagActivity(Func<Activity, string> getDefaultDisplayName) : base(getDefaultDisplayName)
        {
        }
    }
}
