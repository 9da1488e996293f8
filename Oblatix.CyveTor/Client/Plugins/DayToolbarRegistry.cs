using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblatix.CyveTor.Client.Plugins
{
    /// <summary>
    /// Holds the day view's toolbar: groups of their own and commands placed in a named group, each in order.
    /// </summary>
    public class DayToolbarRegistry : IDayToolbarRegistry
    {
        private readonly List<Tuple<string, int, Type>> _items = new List<Tuple<string, int, Type>>();

        public void RegisterToolbarGroup<T>(int order)
        {
            _items.Add(Tuple.Create((string)null, order, typeof(T)));
        }

        public void RegisterToolbarCommand<T>(string groupName, int order)
        {
            _items.Add(Tuple.Create(groupName, order, typeof(T)));
        }

        /// <summary>The toolbar's items in order, each with the group it is placed in (null for a group of its own).</summary>
        public Tuple<string, Type>[] GetItems()
        {
            return _items.OrderBy(i => i.Item2).Select(i => Tuple.Create(i.Item1, i.Item3)).ToArray();
        }
    }
}
