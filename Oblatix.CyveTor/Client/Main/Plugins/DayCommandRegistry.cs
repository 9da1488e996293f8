using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblatix.CyveTor.Client.Main.Plugins
{
    /// <summary>
    /// Holds the day view's commands by location, in order; commands of one order keep the order they were registered in.
    /// </summary>
    public class DayCommandRegistry : IDayCommandRegistry
    {
        private readonly List<Tuple<TimelineCommandLocation, int, Type>> _commands = new List<Tuple<TimelineCommandLocation, int, Type>>();

        public void RegisterCommand<T>(TimelineCommandLocation location, int order = 0)
        {
            _commands.Add(Tuple.Create(location, order, typeof(T)));
        }

        public Type[] GetCommands(TimelineCommandLocation location)
        {
            return _commands.Where(c => c.Item1 == location).OrderBy(c => c.Item2).Select(c => c.Item3).ToArray();
        }
    }
}
