using System;

/// <summary>
/// The program's log: every entry goes to Serilog's Log.Logger.
/// </summary>
internal static partial class Logger
{
    public static void Debug(string message)
    {
        Serilog.Log.Logger.Debug(message);
    }

    public static void DebugWrite(string message)
    {
        Serilog.Log.Logger.Debug(message);
    }

    public static void Info(string message)
    {
        Serilog.Log.Logger.Information(message);
    }

    public static void Log(string message)
    {
        Serilog.Log.Logger.Information(message);
    }

    public static void Error(Exception exception)
    {
        Serilog.Log.Logger.Error(exception, exception.Message);
    }

    public static void Error(string message, Exception exception, bool report)
    {
        Serilog.Log.Logger.Error(exception, message);
    }

    /// <summary>
    /// A named scope: its start and end are logged, and disposing it ends it.
    /// </summary>
    public static IDisposable CreateScope(string name, object context)
    {
        return DisposableFactory.Create(name, context);
    }

    public static IDisposable Operation(string name)
    {
        return DisposableFactory.Create(name, null);
    }
}

/// <summary>
/// Log message builders: the message is the text itself.
/// </summary>
internal static class LogMessage
{
    public static string Create(string message)
    {
        return message;
    }
}

internal static class MessageFactory
{
    public static string Create(string message)
    {
        return message;
    }
}

internal static class ConnectionSettingFormatter
{
    public static string Format(string prefix, string value, string suffix)
    {
        return prefix + value + suffix;
    }
}

/// <summary>
/// Timed scopes: each logs its name when it starts and its elapsed time when it is disposed.
/// </summary>
internal static class DisposableFactory
{
    public static IDisposable Create(string name, object context)
    {
        Serilog.Log.Logger.Debug("{Scope} started", name);
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        return new ScopeEnd(() => Serilog.Log.Logger.Debug("{Scope} ended in {Elapsed}", name, stopwatch.Elapsed));
    }

    public static IDisposable TraceTask(string name, object context)
    {
        return Create(name, context);
    }

    private sealed class ScopeEnd : IDisposable
    {
        private Action end;

        public ScopeEnd(Action end)
        {
            this.end = end;
        }

        public void Dispose()
        {
            end?.Invoke();
            end = null;
        }
    }
}

internal static class Profiler
{
    public static IDisposable Measure(string name, object context)
    {
        return DisposableFactory.Create(name, context);
    }
}

internal static class PerformanceLog
{
    public static IDisposable Measure(string name, object context)
    {
        return DisposableFactory.Create(name, context);
    }
}
