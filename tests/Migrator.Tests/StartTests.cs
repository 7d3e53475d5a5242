using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Mono.Data.Sqlite;
using Xunit;

public class StartTests
{
    const string SourceFile = "ManicTime.sdf";
    const string TargetFile = "ManicTimeCore.db";

    static string NewDirectory()
    {
        return Path.Combine(Path.GetTempPath(), "migrator-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// A source database with the readers' tables (example/source-schema.sql) and no rows.
    /// </summary>
    static string MakeSource()
    {
        var directory = NewDirectory();
        Directory.CreateDirectory(directory);
        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(directory, SourceFile)))
        {
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "source-schema.sql"));
                command.ExecuteNonQuery();
            }
        }
        return directory;
    }

    static Tuple<int, string, string> Run(params string[] args)
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator.exe");
        var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using (var process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return Tuple.Create(process.ExitCode, output, error.Result);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MigrateBuildsTargetBesideSource(bool tracked)
    {
        var source = MakeSource();
        var data = NewDirectory();
        var args = new[] { "allowautoupgrade", "SourceDataDirectory=" + source, "DataDirectory=" + data };

        var run = Run(tracked ? args.Concat(new[] { "TrackedDataDatabasePath=" + SourceFile }).ToArray() : args);

        Assert.True(run.Item1 == 0, run.Item2 + run.Item3);
        foreach (var message in new[] { ConsoleMessages.SourceDatabaseVerified, ConsoleMessages.CopyingSourceDatabase, ConsoleMessages.MovingTargetDatabase, ConsoleMessages.MigrationCompleted })
        {
            Assert.Contains(message, run.Item2);
        }
        Assert.Contains("] 100", run.Item3);
        Assert.Equal(!tracked, run.Item2.Contains(ConsoleMessages.DeletingSourceDatabase));
        Assert.Equal(tracked, File.Exists(Path.Combine(source, SourceFile)));
        Assert.True(File.Exists(Path.Combine(data, SourceFile + ".tmp.export.data")));
        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(source, TargetFile)))
        {
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                Assert.True(Convert.ToInt32(command.ExecuteScalar()) > 0);
            }
        }
    }

    [Fact]
    public void UnknownCommandExitsOneAndCreatesNothing()
    {
        var source = NewDirectory();
        var data = NewDirectory();

        var run = Run("frobnicate", "SourceDataDirectory=" + source, "DataDirectory=" + data);

        Assert.Equal(1, run.Item1);
        Assert.False(Directory.Exists(source) || Directory.Exists(data));
    }

    [Fact]
    public void MissingSourceGivesErrorNamingThePath()
    {
        var source = NewDirectory();
        Directory.CreateDirectory(source);
        var data = NewDirectory();

        var run = Run("allowautoupgrade", "SourceDataDirectory=" + source, "DataDirectory=" + data);

        Assert.NotEqual(0, run.Item1);
        Assert.Contains(ConsoleMessages.SourceDatabaseNotFoundPrefix + Path.Combine(source, SourceFile), run.Item2);
        Assert.Empty(Directory.GetFileSystemEntries(source));
        Assert.False(Directory.Exists(data));
    }

    /// <summary>
    /// Cancels as Ctrl+C does, through Program's token, once the copy of the source begins.
    /// </summary>
    [Fact]
    public void CancelStopsWithCancellationCodeAndMovesNoTarget()
    {
        var source = MakeSource();
        var data = NewDirectory();
        var cancellation = new CancellationTokenSource();
        var console = Console.Out;
        Console.SetOut(new CancelOnLine(ConsoleMessages.CopyingSourceDatabase, cancellation));
        MigrationResult.Completed = false;
        int result;
        try
        {
            var runAsync = typeof(Globals).Assembly.GetType("Program").GetMethod("RunAsync", BindingFlags.NonPublic | BindingFlags.Static);
            var args = new[] { "allowautoupgrade", "SourceDataDirectory=" + source, "DataDirectory=" + data };
            result = ((Task<int>)runAsync.Invoke(null, new object[] { args, cancellation.Token })).Result;
        }
        finally
        {
            Console.SetOut(console);
            Environment.ExitCode = 0;
        }

        Assert.Equal(2, result);
        Assert.False(File.Exists(Path.Combine(source, TargetFile)));
        Assert.True(File.Exists(Path.Combine(source, SourceFile)));
    }

    class CancelOnLine : StringWriter
    {
        readonly string text;
        readonly CancellationTokenSource cancellation;

        public CancelOnLine(string text, CancellationTokenSource cancellation)
        {
            this.text = text;
            this.cancellation = cancellation;
        }

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            if (value != null && value.Contains(text))
            {
                cancellation.Cancel();
            }
        }
    }
}
