/*
 * Reads the client's server and the paused flag for syncing server state from a settings snapshot,
 * under the two public keys below.
 */
using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.Client.Synchronization
{
    public static class SettingsServerExtensions
    {
        public const string ServerKey = "MasterServer";
        public const string ServerStateSyncPausedKey = "ServerStateSyncPaused";

        /// <summary>The server of the settings; null when none is set.</summary>
        public static SettingsServer GetServer(this IGlobalAppSettingsSnapshot snapshot)
        {
            return snapshot.GetOrDefault<SettingsServer>(ServerKey);
        }

        public static bool GetServerStateSyncPaused(this IGlobalAppSettingsSnapshot snapshot)
        {
            return snapshot.GetOrDefault<bool>(ServerStateSyncPausedKey);
        }
    }
}
