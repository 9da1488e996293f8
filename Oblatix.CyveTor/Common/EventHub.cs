/*
 * Keeps a locked list of handlers tagged with their event type. Subscribe adds one and returns a
 * disposable that removes it. Publish copies the matching handlers under the lock and then calls
 * them outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace Oblatix.CyveTor.Common
{
    /// <summary>
    /// Calls the subscribers of an event's type, on the publisher's thread, in the order they subscribed.
    /// </summary>
    public class EventHub : IEventHub
    {
        private readonly object _syncRoot = new object();
        private readonly List<Tuple<Type, Action<object>>> _subscribers = new List<Tuple<Type, Action<object>>>();

        public IDisposable Subscribe<T>(Action<T> onEvent)
        {
            var subscriber = Tuple.Create<Type, Action<object>>(typeof(T), e => onEvent((T)e));
            lock (_syncRoot)
            {
                _subscribers.Add(subscriber);
            }

            return Disposable.Create(() =>
            {
                lock (_syncRoot)
                {
                    _subscribers.Remove(subscriber);
                }
            });
        }

        public void Publish<T>(T @event)
        {
            Tuple<Type, Action<object>>[] subscribers;
            lock (_syncRoot)
            {
                // IsInstanceOfType lets a subscriber to a base type or interface receive derived
                // events as well, and it is false for a null event, so publishing null calls
                // nobody.
                subscribers = _subscribers.Where(s => s.Item1.IsInstanceOfType(@event)).ToArray();
            }

            foreach (var subscriber in subscribers)
            {
                // Because the loop runs over a copy, a handler may subscribe or unsubscribe
                // without affecting it; an exception from a handler reaches the publisher and
                // skips the handlers after it.
                subscriber.Item2(@event);
            }
        }
    }
}
