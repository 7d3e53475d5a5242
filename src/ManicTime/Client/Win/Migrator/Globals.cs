using ManicTime.Client.Win.Migrator.CommandLineParsing;
using ManicTime.Client.Win.Migrator.Infrastructure;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Ioc;
using Serilog;

namespace ManicTime.Client.Win.Migrator
{
    public static class Globals
    {
        /// <summary>
        /// The container of one run, made by Configure.
        /// </summary>
        public static IServiceLocator ApplicationComponentContext { get; private set; }

        /// <summary>
        /// Builds the run's container from this assembly's modules, the parsed command line and the
        /// global settings it gives; the log goes to the standard error, leaving the standard output
        /// to the host's console entries.
        /// </summary>
        public static void Configure(string[] args)
        {
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(new StandardErrorSink()).CreateLogger();
            var commandLine = CommandLineParser.Parse(args);
            ApplicationComponentContext = new ApplicationConfigurator()
                .WithAssembly(typeof(Globals).Assembly)
                .WithInstance(commandLine)
                .WithInstance(new GlobalAppSettings(new MigratorSettingsSource(commandLine.Settings)))
                .Configure();
        }
    }
}
