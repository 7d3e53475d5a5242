/*
 * Combines progress from several sub-tasks into one integer percentage written through
 * Logger.Info. Each GetReporter call registers a ProgressEntry weighted by totalPct. The returned
 * callback turns a raw count into that entry's share, then sums all entries' shares and logs the
 * rounded total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class ProgressReport
    {
        internal class ProgressEntry
        {
            public double Percent { get; set; }
        }

        public Action<long> GetReporter(long totalValue, double totalPct)
        {
            var reporter = new ProgressEntry();
            reporters.Add(reporter);
            return (value) =>
            {
                // The value is clamped to the range 0 to totalValue, so overshoot or negative
                // input cannot push this entry past its weight; e.g. totalValue 200, totalPct 40,
                // value 50 gives 10.
                reporter.Percent = Math.Max(Math.Min(value, totalValue), 0) * totalPct / totalValue;
                ReportProgress(Convert.ToInt32(reporters.Sum(x => x.Percent)));
            };
        }

        public void ReportCompleted()
        {
            ReportProgress(100);
        }

        /// <summary>
        /// Ends the run's progress: a completed migration reports 100.
        /// </summary>
        public void EndTimeTrackingErrorReporting()
        {
            if (MigrationResult.Completed)
            {
                ReportCompleted();
            }
        }
        readonly List<ProgressEntry> reporters = new List<ProgressEntry>();

        int progress;

        void ReportProgress(int progress)
        {
            // Repeated totals are dropped, so the log gets a line only when the rounded percentage
            // changes.
            if (this.progress == progress)
                return;
            this.progress = progress;

            Logger.Info(progress.ToString());
        }
    }
}
