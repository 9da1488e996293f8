using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JumpList.Automatic;

namespace Plugins.CustomTitle
{
    /// <summary>
    /// Finds the full path of a document whose file name a window shows, among the recent files of the automatic
    /// jump-list destinations (the folder "AutomaticDestinations" of the recent files folder).
    /// </summary>
    public class JumpListRecentFileRetriever
    {
        private readonly string automaticDestinationsDir;
        private readonly Dictionary<string, AutomaticDestinationWithTimestamp> destinations = new Dictionary<string, AutomaticDestinationWithTimestamp>();

        public JumpListRecentFileRetriever(string recentDir)
        {
            this.automaticDestinationsDir = string.IsNullOrEmpty(recentDir) ? null : Path.Combine(recentDir, "AutomaticDestinations");
        }

        /// <summary>
        /// The most recent file of that name (or null), and whether there are jump lists to look in.
        /// </summary>
        public (string, bool) TryGetRecentFilePath(string fileName, string processName)
        {
            if (this.automaticDestinationsDir == null || !Directory.Exists(this.automaticDestinationsDir))
                return (null, false);

            this.Refresh();
            var recentFile = this.destinations.Values
                .SelectMany(v => v.AutomaticDestination.DestListEntries)
                .Where(v => string.Equals(v.Path.Substring(v.Path.LastIndexOfAny(new[] { '\\', '/' }) + 1), fileName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(v => v.LastModified)
                .Select(v => v.Path)
                .FirstOrDefault();

            return (recentFile, true);
        }

        private void Refresh()
        {
            var files = Directory.GetFiles(this.automaticDestinationsDir, "*.automaticDestinations-ms");
            foreach (var file in this.destinations.Keys.Except(files).ToArray())
                this.destinations.Remove(file);

            foreach (var file in files)
            {
                var timestamp = File.GetLastWriteTimeUtc(file);
                if (this.destinations.TryGetValue(file, out var known) && known.Timestamp == timestamp)
                    continue;

                try
                {
                    this.destinations[file] = new AutomaticDestinationWithTimestamp(new AutomaticDestination(file), timestamp);
                }
                catch (Exception ex)
                {
                    Oblatix.CyveTor.Shared.Trace.Log(ex);
                }
            }
        }
    }
}
