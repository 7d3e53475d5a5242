/*
 * Runs the ManicTime client migration as a console program and turns its outcome into a process
 * exit code. Main hooks assembly resolution and Ctrl+C first, then blocks on RunAsync. RunAsync
 * configures Globals with the arguments, resolves ApplicationController from the Autofac container
 * and awaits it, mapping each kind of failure to its own code. A stopwatch started in the static
 * constructor times the whole run. MigratorModule registers the controller, the settings snapshot,
 * the migration databases and the progress reporter with the container.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using Autofac;
using Oblatix.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.Logging;
using Shared.Storage.AppSettings;
using Shared.Storage.DocumentDb;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;
using Shared.Storage.Timesheets;

class Program
{
    /// <summary>
    /// Started before Main runs, so the printed elapsed time covers the whole process, including
    /// assembly resolution and configuration.
    /// </summary>
    private static readonly Stopwatch Stopwatch;
    static Program()
    {
        Stopwatch = Stopwatch.StartNew();
    }
    static int Main(string[] args)
    {
        // Registered before any other work so that a later request for System.Web.Http.Owin can
        // already be served from the migrator folder.
        AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver;
        var cancellationTokenSource = new CancellationTokenSource();
        Console.CancelKeyPress += (sender, e) =>
        {
            // Stops Ctrl+C from killing the process; the token is cancelled instead, so a
            // cancelled run ends in RunAsync with exit code 2.
            e.Cancel = true;
            cancellationTokenSource.Cancel();
        };
        var runTask = RunAsync(args, cancellationTokenSource.Token);
        runTask.Wait();
        return runTask.Result;
    }

    private static async Task<int> RunAsync(string[] args, CancellationToken cancellationToken)
    {
        // Code 1 is overwritten straight away with 0 inside the outer try, which is then the value
        // for a run that completes.
        int result = 1;

        try
        {
            result = 0;

            Logger.Debug($"Arguments: '{args?.Length}'");

            try
            {
                // Globals has to be configured with the arguments before the container can resolve
                // ApplicationController.
                Globals.Configure(args);
                var applicationController = Globals.ApplicationComponentContext.Resolve<ApplicationController>();
                Logger.Debug("ApplicationController resolved");
                result = await applicationController.RunAsync(cancellationToken).ConfigureAwait(false);
                Logger.Debug("ApplicationController run completed");
            }
            catch (OperationCanceledException)
            {
                // Exit codes: 0 success, 2 cancelled, 14 unsupported migration (message also
                // printed), 99 any other error from configuration or the run.
                result = 2;
            }
            catch (NotSupportedMigrationException ex)
            {
                Logger.Error(ex);
                Console.WriteLine(ex.Message);
                result = 14;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                result = 99;
            }
            finally
            {
                // Publishes the code through Environment.ExitCode in every case, as well as
                // returning it from Main.
                Environment.ExitCode = result;
            }
        }
        catch (ExitException ex)
        {
            // The outer handlers cover what runs outside the inner try, such as the argument log
            // line: 76 prints the exit message, 45 logs any other error.
            Console.WriteLine(ex.Message);
            result = 76;
        }
        catch (Exception ex)
        {
            Logger.Error($"Program run error: {ex.Message}.", ex, true);
            result = 45;
        }
        finally
        {
            // Runs on every path, so the duration is printed even after a failure.
            Console.WriteLine($"Conversion took: {Stopwatch.Elapsed}.");
        }

        return result;
    }

    private static Assembly AssemblyResolver(object sender, ResolveEventArgs eventArgs)
    {
        try
        {
            // Returning null for every other name leaves those requests to the runtime's normal
            // failure handling.
            if (!eventArgs.Name.StartsWith("System.Web.Http.Owin"))
            {
                return null;
            }

            return LoadMigratorAssembly();
        }
        catch (Exception ex)
        {
            var message = "Error assembly probing.";
            var resolveArgs = eventArgs.Name;
            var requestingAssembly = eventArgs.RequestingAssembly;
            var requestingAssemblyPath = requestingAssembly?.EscapedCodeBase;
            var fullMessage = $"{message}; eventArgs:{resolveArgs}; requestingAssemblyPath:{requestingAssemblyPath}";
            // Any failure, including a missing file, is logged with the requested name and the
            // requester's path, and then null is returned.
            Logger.Error(fullMessage, new AssemblyResolvingException(ex.Message, ex), true);
        }

        return null;
    }
    private static Assembly LoadMigratorAssembly()
    {
        // Resolved against the executable's folder, not the current working directory.
        var assembliesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator", "MigratorAssemblies");
        var resourceFilename = "System.Web.Http.Owin";

        var migratorAssemblyPath = new FileInfo(Path.Combine(assembliesDir, string.Format("{0}.dll", resourceFilename)));

        // For example, a program in C:\App loads
        // C:\App\Migrator\MigratorAssemblies\System.Web.Http.Owin.dll; the same file serves
        // whatever version was requested.
        if (!migratorAssemblyPath.Exists)
        {
            throw new FileNotFoundException(migratorAssemblyPath.FullName);
        }
        // When FileUnblocker reports the file as blocked, it is unblocked before loading.
        if (FileUnblocker.IsBlocked(migratorAssemblyPath.FullName))
        {
            FileUnblocker.Unblock(migratorAssemblyPath.FullName);
        }

        return Assembly.UnsafeLoadFrom(migratorAssemblyPath.FullName);
    }
}

namespace ManicTime.Client.Win.Migrator
{
    public class MigratorModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ApplicationController>();
            // The snapshot is built from GlobalAppSettings each time the interface is resolved.
            builder.Register<IGlobalAppSettingsSnapshot>(c => c.Resolve<GlobalAppSettings>().AsGlobalAppSettingsSnapshot());
            builder.RegisterType<RecentSearchesDatabase>();
            builder.RegisterType<TagCombinationListDatabase>();
            builder.RegisterType<LastActiveTagDatabase>();
            builder.RegisterType<SettingsDatabase>();
            builder.RegisterType<TimesheetDatabase>();
            builder.RegisterType<StatisticsDatabase>();
            builder.RegisterType<QuickBooksSettingsDatabase>();
            // DataProtector is exposed only as MigrationLogic, so asking for DataProtector itself
            // does not resolve.
            builder.RegisterType<DataProtector>().As<MigrationLogic>();

            // The document database comes from the SQLite provider, keyed on TargetCoreDatabase
            // and given the resolved SqliteSequence.
            builder.Register<SqlDocumentDatabase>(c =>
                       c.Resolve<SqliteDocumentDatabaseProvider>()
                           .GetDatabase<TargetCoreDatabase>(c.Resolve<SqliteSequence>()))
                .AsSqlDocumentDatabase();

            builder.RegisterType<TargetCoreDatabase>();
            builder.RegisterType<TagSourceInstanceDatabase>();

            builder.RegisterType<ProgressReport>();
        }
    }
}
