using System;
using Serilog.Core;
using Serilog.Events;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    /// <summary>
    /// Writes each log entry as one line to the standard error.
    /// </summary>
    public class StandardErrorSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            Console.Error.WriteLine($"[{logEvent.Level}] {logEvent.RenderMessage()}");
            if (logEvent.Exception != null)
            {
                Console.Error.WriteLine(logEvent.Exception);
            }
        }
    }
}
