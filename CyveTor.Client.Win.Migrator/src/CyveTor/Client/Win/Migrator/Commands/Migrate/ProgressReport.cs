/*
 * Combines the progress of several sub-tasks into one integer percentage, written to the console
 * only when it changes. Each GetReporter call registers a sample and returns a callback that
 * scales a raw count into that sub-task's share, then prints the rounded sum of all shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class ProgressReport : IDisposable
    {
        private readonly List<ProgressSample> details;
        private          int                  reportedProgress;

        public Action<long> GetReporter(long totalValue, double totalPct)
        {
            var detail = new ProgressSample();

            details.Add(
                detail);

            return report =>
            {
                // For example, totalValue 200, totalPct 40 and report 50 give 10. The report is
                // clamped to 0..totalValue, and a zero total yields the full share without
                // dividing.
                detail.Percent = totalValue == 0 ? totalPct : Math.Max(Math.Min(report, totalValue), 0) * totalPct / totalValue;
                Report(
                    Convert.ToInt32(details.Sum(
                              x => x.Percent)));
            };
        }

        public void ReportCompleted()
        {
            Report(
                100);
        }

        private void Report(int progress)
        {
            if (reportedProgress == progress)
            {
                return;
            }

            reportedProgress = progress;
            Console.WriteLine(
                progress);
        }

        public void Dispose()
        {
            details.Clear();
        }

        private class ProgressSample
        {
            public double Percent { get; set; }
        }

        public ProgressReport()
        {
            details = new List<ProgressSample>();
        }
    }
}
