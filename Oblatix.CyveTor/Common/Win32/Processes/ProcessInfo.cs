namespace Oblatix.CyveTor.Common.Win32.Processes
{
    /// <summary>A process: its name (without ".exe"), its id when known and the path of its program file.</summary>
    public class ProcessInfo
    {
        public ProcessInfo(string processName, int? processId, string exeFileName)
        {
            ProcessName = processName;
            ProcessId = processId;
            ExeFileName = exeFileName;
        }

        public string ProcessName { get; }

        public int? ProcessId { get; }

        public string ExeFileName { get; }
    }
}
