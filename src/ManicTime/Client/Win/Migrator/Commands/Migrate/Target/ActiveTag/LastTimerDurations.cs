/*
 * Wraps key-duration pairs as one document, keeping the caller's list itself rather than a copy.
 */
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastTimerDurations
    {
        public List<LastDurationKeyValuePair> DurationList { get; set; }

        public LastTimerDurations(List<LastDurationKeyValuePair> durationList)
        {
            DurationList = durationList;
        }
    }
}
