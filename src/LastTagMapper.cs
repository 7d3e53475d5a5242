/*
 * Copies the last-used tag state (active controller, stopwatch tag, timer durations and pomodoro
 * timers) from the source database reader into target migration objects. Each static method reads
 * one record with the given cancellation token and returns null when the reader yields none, so
 * callers must handle each missing item separately.
 */
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;

internal class LastTagMapper
{
    public static LastActiveTagController GetLastActiveTag(SourceDatabaseReader reader, CancellationToken token)
    {
        var source = reader.GetLastActiveTagController(token);
        if (source == null) return null;
        return new LastActiveTagController(source.Name);
    }

    public static LastStopwatchTag GetLastStopwatchTag(SourceDatabaseReader reader, CancellationToken token)
    {
        var source = reader.GetLastStopwatchTag(token);
        if (source == null) return null;
        return new LastStopwatchTag(source.Tags, source.Notes);
    }

    public static LastTimerDurations GetLastTimerDurations(SourceDatabaseReader reader, CancellationToken token)
    {
        var source = reader.GetLastTimerDurations(token);
        if (source == null) return null;
        var durations = source.Durations();
        // Each source duration pair becomes one LastDurationKeyValuePair, in the order Durations()
        // enumerates them.
        return new LastTimerDurations(durations.Select(x => new LastDurationKeyValuePair(x.Key, x.Value)).ToList());
    }

    public static LastPomodoroTag GetLastPomodoroTag(SourceDatabaseReader reader, CancellationToken token)
    {
        var source = reader.GetLastPomodoroTag(token);
        if (source == null) return null;
        // The break timer's JSON and state form the first argument and the work timer's the
        // second; swapping them would exchange the two timers.
        return new LastPomodoroTag
        (
            new LastPomodoroTimerData(source.BreakTypedJson, source.BreakTimerState),
            new LastPomodoroTimerData(source.WorkTypedJson, source.WorkTimerState)
        );
    }
}
