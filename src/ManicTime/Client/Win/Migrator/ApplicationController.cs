/*
 * Runs the migrator for a single command. Only "allowautoupgrade" is accepted: it enables the
 * startup service registry, then starts the startup services. Any other command is traced and
 * returns exit code 1. After a start attempt, the services are stopped with a ten-second limit,
 * and a failure while stopping is only logged.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.CommandLineParsing;
using Oblatix.ManicTime.Shared.StartupServices;

namespace ManicTime.Client.Win.Migrator
{
    public class ApplicationController
    {
        readonly StartupServiceController startupServiceController;
        readonly CommandLineParserResult commandLineParserResult;
        readonly IStartupServiceRegistry startupServiceRegistry;

        public ApplicationController(StartupServiceController startupServiceController,
            CommandLineParserResult commandLineParserResult, IStartupServiceRegistry startupServiceRegistry)
        {
            this.startupServiceController = startupServiceController;
            this.commandLineParserResult = commandLineParserResult;
            this.startupServiceRegistry = startupServiceRegistry;
        }

        public async Task<int> RunAsync(CancellationToken cancellationToken)
        {
            // string.Equals without a comparison type is ordinal and case-sensitive, so
            // "AllowAutoUpgrade" or a null command both take the else branch and return 1.
            if (string.Equals(commandLineParserResult.Command, "allowautoupgrade"))
            {
                startupServiceRegistry.Enable();
            }
            else
            {
                Trace.TraceInformation(string.Format("Command {0}", commandLineParserResult.Command));
                return 1;
            }

            // The finally runs even when StartAsync throws or is cancelled, so StopAsync is still
            // attempted after any start attempt.
            try
            {
                var startupServiceStartResult = await startupServiceController.StartAsync(cancellationToken)
                    .ConfigureAwait(false);

                // Any start result other than Completed maps to exit code 1.
                return startupServiceStartResult == StartupServiceStartResult.Completed ? 0 : 1;
            }
            finally
            {
                // Catching here keeps a stop failure from replacing the exit code or an exception
                // already thrown by StartAsync.
                try
                {
                    await startupServiceController.StopAsync(TimeSpan.FromSeconds(10), cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
            }
        }
    }
}
