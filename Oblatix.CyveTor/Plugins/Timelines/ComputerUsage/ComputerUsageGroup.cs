/*
 * The computer usage timeline's group, which takes its default display name function at
 * construction.
 */
using System;
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.Timelines.ComputerUsage
{
    public class ComputerUsageGroup : Group
    {
        public ComputerUsageGroup(Func<Group, string> getDefaultDisplayName) : base(getDefaultDisplayName)
        {
        }
    }
}
