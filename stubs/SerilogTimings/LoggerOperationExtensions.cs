// Stand-in for SerilogTimings (its TimeOperation extension), which no registry serves here:
// a timed operation that logs its elapsed time when disposed.
using System;
using System.Diagnostics;
using Serilog;

namespace SerilogTimings.Extensions
{
    public static class LoggerOperationExtensions
    {
        public static IDisposable TimeOperation(this ILogger logger, string messageTemplate, params object[] args)
        {
            return new Operation(logger, messageTemplate, args);
        }

        private sealed class Operation : IDisposable
        {
            private readonly ILogger logger;
            private readonly string messageTemplate;
            private readonly object[] args;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public Operation(ILogger logger, string messageTemplate, object[] args)
            {
                this.logger = logger;
                this.messageTemplate = messageTemplate;
                this.args = args;
            }

            public void Dispose()
            {
                // Unlike SerilogTimings, which passes "completed" as an Outcome property, this
                // stub writes the word into the template, adding only Elapsed.
                logger.Information(messageTemplate + " completed in {Elapsed:0.0} ms", Append(args, stopwatch.Elapsed.TotalMilliseconds));
            }

            private static object[] Append(object[] values, object value)
            {
                var result = new object[values.Length + 1];
                values.CopyTo(result, 0);
                result[values.Length] = value;
                return result;
            }
        }
    }
}
