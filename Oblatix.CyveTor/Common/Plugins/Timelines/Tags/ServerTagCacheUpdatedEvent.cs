using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared;

namespace Oblatix.CyveTor.Common.Plugins.Timelines.Tags
{
    /// <summary>
    /// Raised when the tags of a server were read, or could not be read (then with the error).
    /// </summary>
    public class ServerTagCacheUpdatedEvent
    {
        public ServerTagCacheUpdatedEvent(SettingsServer server, ExceptionInfo exception)
        {
            Server = server;
            Exception = exception;
        }

        public SettingsServer Server { get; }

        public ExceptionInfo Exception { get; }
    }
}
