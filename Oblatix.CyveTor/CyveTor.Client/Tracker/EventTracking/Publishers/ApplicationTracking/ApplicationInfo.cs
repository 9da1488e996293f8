using Oblatix.CyveTor.Common.Win32.Processes;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// The application in the foreground: its process and the title of its window.
    /// </summary>
    public class ApplicationInfo
    {
        public ApplicationInfo(ProcessInfo process, string title)
        {
            Process = process;
            Title = title;
        }

        public ProcessInfo Process { get; }

        public string Title { get; }

        public string WindowTitle => Title;

        public string ProcessName => Process.ProcessName;

        public int? ProcessId => Process.ProcessId;

        public string ExeFileName => Process.ExeFileName;
    }
}
