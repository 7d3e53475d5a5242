/*
 * Pairs a string key with a TimeSpan duration; both properties stay settable after construction.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastDurationKeyValuePair
    {
        public string Key { get; set; }

        public TimeSpan Value { get; set; }

        public LastDurationKeyValuePair(string key, TimeSpan value)
        {
            Key = key;
            Value = value;
        }
    }
}
