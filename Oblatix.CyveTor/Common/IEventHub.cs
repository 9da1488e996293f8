using System;

namespace Oblatix.CyveTor.Common
{
    /// <summary>
    /// Carries the program's events from those who publish them to those who subscribed to their type.
    /// </summary>
    public interface IEventHub
    {
        IDisposable Subscribe<T>(Action<T> onEvent);

        void Publish<T>(T @event);
    }
}
