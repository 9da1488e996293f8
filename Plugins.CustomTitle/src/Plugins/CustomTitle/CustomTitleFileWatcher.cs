using System;
using System.IO;

namespace Plugins.CustomTitle
{
    public class CustomTitleFileWatcher
    {
        public event EventHandler Changed = delegate { };

        private readonly object thisLock = new object();
        private readonly string appFilePath;
        private readonly string jsonDir;
        private readonly string csvDir;
        private readonly string appFileName;
        private FileSystemWatcher appFileWatcher;
        private FileSystemWatcher jsonFileWatcher;

        public CustomTitleFileWatcher(string path)
        {
            this.appFilePath = path;
            this.appFileName = Path.GetFileName(path);
            this.jsonDir = Path.GetDirectoryName(path);
            this.csvDir = Path.GetDirectoryName(this.jsonDir);
        }

        public void Start()
        {
            lock (this.thisLock)
            {
                try
                {
                    this.Stop();

                    this.appFileWatcher = new FileSystemWatcher(this.csvDir, this.appFileName);
                    this.appFileWatcher.Changed += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Created += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Deleted += this.appFileOnWatcherEvent;
                    this.appFileWatcher.Renamed += this.appFileOnWatcherEvent;
                    this.appFileWatcher.IncludeSubdirectories = true;
                    this.appFileWatcher.EnableRaisingEvents = true;

                    this.jsonFileWatcher = new FileSystemWatcher(this.csvDir);
                    this.jsonFileWatcher.Renamed += this.jsonFileOnRenamed;
                    this.jsonFileWatcher.IncludeSubdirectories = true;
                    this.jsonFileWatcher.EnableRaisingEvents = true;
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

                if (this.jsonFileWatcher != null)
                {
                    this.jsonFileWatcher.EnableRaisingEvents = false;
                    this.jsonFileWatcher.Renamed -= this.jsonFileOnRenamed;
                    this.jsonFileWatcher.Dispose();
                    this.jsonFileWatcher = null;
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

        private void jsonFileOnRenamed(object sender, RenamedEventArgs e)
        {
            if ((string.Compare(e.OldFullPath, this.jsonDir, StringComparison.OrdinalIgnoreCase) == 0 && File.Exists(Path.Combine(e.FullPath, this.appFileName)))
                || (string.Compare(e.FullPath, this.jsonDir, StringComparison.OrdinalIgnoreCase) == 0 && File.Exists(Path.Combine(e.FullPath, this.appFileName)))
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
