/*
 * The computer usage timeline's single-group activity; it must be handed a default display name
 * function, which may be null.
 */
using System;
using Oblatix.CyveTor.Plugins.Activities;

namespace Oblatix.CyveTor.Plugins.Timelines.ComputerUsage
{
    public class ComputerUsageActivity : SingleGroupActivity
    {
        public ComputerUsageActivity(Func<Activity, string> getDefaultDisplayName) : base(getDefaultDisplayName)
        {
        }
    }
}
