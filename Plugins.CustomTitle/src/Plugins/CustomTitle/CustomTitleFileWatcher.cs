using System;
using System.IO;

namespace Plugins.CustomTitle
{
    public class CustomTitleFileWatcher
    {
        public event EventHandler Changed = delegate { };

        private readonly object thisLock = new object();
        private readonly string appFilePath;
        private readonly string rulesDir;
        private readonly string parentDir;
        private readonly string appFileName;
        private FileSystemWatcher appFileWatcher;
        private FileSystemWatcher rulesDirWatcher;

        public CustomTitleFileWatcher(string path)
        {
            this.appFilePath = path;
            this.appFileName = Path.GetFileName(path);
            this.rulesDir = Path.GetDirectoryName(path);
            this.parentDir = Path.GetDirectoryName(this.rulesDir);
        }

        public void Start()
        {
            lock (this.thisLock)
            {
                try
                {
                    this.Stop();

                    this.appFileWatcher = new FileSystemWatcher(this.parentDir, this.appFileName);
                    this.appFileWatcher.Changed += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Created += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Deleted += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Renamed += this.appFileOnWatcherEvent;
                    this.appFileWatcher.IncludeSubdirectories = true;
                    this.appFileWatcher.EnableRaisingEvents = true;

                    this.rulesDirWatcher = new FileSystemWatcher(this.parentDir);
                    this.rulesDirWatcher.Renamed += this.rulesDirOnRenamed;
                    this.rulesDirWatcher.IncludeSubdirectories = true;
                    this.rulesDirWatcher.EnableRaisingEvents = true;
                }
                catch (Exception ex)
                {
                    Oblatix.CyveTor.Shared.Trace.Log(ex);
                }
            }
        }

        public void Stop()
        {
            lock (this.thisLock)
            {
                if (this.appFileWatcher != null)
                {
                    this.appFileWatcher.EnableRaisingEvents = false;
                    this.appFileWatcher.Changed -= this.appFileOnWatcherEvent;
                    this.appFileWatcher.Created -= this.appFileOnWatcherEvent;
                    this.appFileWatcher.Deleted -= this.appFileOnWatcherEvent;
                    this.appFileWatcher.Renamed -= this.appFileOnWatcherEvent;
                    this.appFileWatcher.Dispose();
                    this.appFileWatcher = null;
                }

                if (this.rulesDirWatcher != null)
                {
                    this.rulesDirWatcher.EnableRaisingEvents = false;
                    this.rulesDirWatcher.Renamed -= this.rulesDirOnRenamed;
                    this.rulesDirWatcher.Dispose();
                    this.rulesDirWatcher = null;
                }
            }
        }

        private void appFileOnWatcherEvent(object sender, FileSystemEventArgs e)
        {
            bool changed;
            lock (this.thisLock)
            {
                changed = this.appFileWatcher != null && string.Compare(e.FullPath, this.appFilePath, StringComparison.OrdinalIgnoreCase) == 0;
            }

            if (changed)
                this.raiseChanged();
        }

        private void rulesDirOnRenamed(object sender, RenamedEventArgs e)
        {
            if ((string.Compare(e.OldFullPath, this.rulesDir, StringComparison.OrdinalIgnoreCase) == 0 && File.Exists(Path.Combine(e.FullPath, this.appFileName)))
                || (string.Compare(e.FullPath, this.rulesDir, StringComparison.OrdinalIgnoreCase) == 0 && File.Exists(Path.Combine(e.FullPath, this.appFileName)))
                || string.Compare(e.OldFullPath, this.appFilePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.raiseChanged();
            }
        }

        private void raiseChanged()
        {
            this.Changed(this, EventArgs.Empty);
        }
    }
}
