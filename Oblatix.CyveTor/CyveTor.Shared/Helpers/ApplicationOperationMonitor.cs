using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Shared.Helpers
{
    /// <summary>Times the program's operations and logs how long each took, when the profiler is on.</summary>
    public class ApplicationOperationMonitor
    {
        public static readonly ApplicationOperationMonitor Instance = new ApplicationOperationMonitor();

        public bool IsEnabled { get; set; }

        /// <summary>An operation that ends when it is disposed.</summary>
        public IDisposable CreateRootOperation(string name)
        {
            if (!IsEnabled)
            {
                return Disposable.Empty;
            }

            var stopwatch = Stopwatch.StartNew();
            return Disposable.Create(() => ApplicationLog.WriteInfo($"{name}: {stopwatch.ElapsedMilliseconds} ms"));
        }
    }
}
