using System;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// The timer's last durations by key, in stored order (JSON in StateVariables).
    /// </summary>
    public class SourceLastTimerDurations
    {
        public Dictionary<string, TimeSpan> LastDurations { get; set; }

        public IEnumerable<KeyValuePair<string, TimeSpan>> Durations()
        {
            return LastDurations ?? new Dictionary<string, TimeSpan>();
        }
    }
}
