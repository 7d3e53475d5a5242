/*
 * Runs the migrator on a source database that has the reader tables but no rows, and checks exit
 * codes, console output and the files left behind. Most tests start the program as a separate
 * process through TestSource.Run or Migrate, which return the exit code, standard output and
 * standard error. The tests that hold the source file open or cancel the run call Program.RunAsync
 * in this process instead. Before each of those runs they set the static MigrationResult.Completed
 * to false, and the collection attribute keeps them from running alongside other in-process tests.
 */
using System;
using System.IO;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using Xunit;

// The start path, on a source with the readers' tables and no rows.
[Collection(TestSource.InProcess)]
public class StartTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MigrateBuildsTargetBesideSource(bool tracked)
    {
        using (var source = new TestSource())
        {
            // A tracked run passes TrackedDataDatabasePath naming the source file itself, and the
            // asserts below expect that source to be kept rather than deleted.
            var run = tracked ? source.Migrate("TrackedDataDatabasePath=" + TestSource.SourceFile) : source.Migrate();

            foreach (var message in new[] { ConsoleMessages.SourceDatabaseVerified, ConsoleMessages.CopyingSourceDatabase, ConsoleMessages.MovingTargetDatabase, ConsoleMessages.MigrationCompleted })
            {
                Assert.Contains(message, run.Item2);
            }
            // Item3 is standard error, so the progress output written there must reach 100.
            Assert.Contains("] 100", run.Item3);
            // The delete message appears only in untracked runs, and the next assert checks the
            // file on disk to match.
            Assert.Equal(!tracked, run.Item2.Contains(ConsoleMessages.DeletingSourceDatabase));
            Assert.Equal(tracked, File.Exists(source.SourcePath));
            Assert.True(File.Exists(Path.Combine(source.DataFolder, TestSource.SourceFile + ".tmp.export.data")));
            // Query opens the target path, so only a non-empty list of tables shows that a
            // migrated database is there.
            Assert.NotEmpty(source.Query("SELECT * FROM sqlite_master WHERE type = 'table'"));
        }
    }

    [Fact]
    public void UnknownCommandExitsOneAndCreatesNothing()
    {
        // NewFolder only builds a unique path and does not create the folder.
        var source = TestSource.NewFolder();
        var data = TestSource.NewFolder();

        var run = TestSource.Run("frobnicate", "SourceDataDirectory=" + source, "DataDirectory=" + data);

        Assert.Equal(1, run.Item1);
        // The unknown command must fail before either directory is created.
        Assert.False(Directory.Exists(source) || Directory.Exists(data));
    }

    [Fact]
    public void MissingSourceGivesErrorNamingThePath()
    {
        using (var source = new TestSource())
        {
            // Deleting the source leaves the folder empty, so the check below also shows that no
            // target or other file was written there.
            File.Delete(source.SourcePath);

            var run = TestSource.Run(source.Arguments);

            Assert.NotEqual(0, run.Item1);
            Assert.Contains(ConsoleMessages.SourceDatabaseNotFoundPrefix + source.SourcePath, run.Item2);
            Assert.Empty(Directory.GetFileSystemEntries(source.Folder));
            Assert.False(Directory.Exists(source.DataFolder));
        }
    }

    [Fact]
    public void SourceHeldOpenForReadingIsStillCopied()
    {
        using (var source = new TestSource())
        {
            // FileShare.Read lets others only read the file while this stream is open, so the
            // migration has to copy a source it cannot write to.
            using (new FileStream(source.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                MigrationResult.Completed = false;
                Assert.Equal(0, TestSource.RunInProcess(source.Arguments, CancellationToken.None));
            }
            Assert.True(File.Exists(source.TargetPath));
        }
    }

    /// <summary>
    /// Cancels as Ctrl+C does, through Program's token, once the copy of the source begins.
    /// </summary>
    [Fact]
    public void CancelStopsWithCancellationCodeAndMovesNoTarget()
    {
        using (var source = new TestSource())
        {
            var cancellation = new CancellationTokenSource();
            var console = Console.Out;
            // The migration writes to Console.Out, so CancelOnLine cancels the token at the moment
            // the copy message is printed.
            Console.SetOut(new CancelOnLine(ConsoleMessages.CopyingSourceDatabase, cancellation));
            MigrationResult.Completed = false;
            int result;
            try
            {
                result = TestSource.RunInProcess(source.Arguments, cancellation.Token);
            }
            finally
            {
                // Restored in finally so that a failing run does not leave later tests writing
                // into this StringWriter.
                Console.SetOut(console);
            }

            // Exit code 2 is the cancellation result, and cancelling during the copy must leave no
            // target behind and keep the source.
            Assert.Equal(2, result);
            Assert.False(File.Exists(source.TargetPath));
            Assert.True(File.Exists(source.SourcePath));
        }
    }

    /// <summary>
    /// Only WriteLine(string) is overridden, so text written through other Write overloads never
    /// triggers the cancel.
    /// </summary>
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
            // The line is stored before Cancel, and any callbacks registered on the token run
            // synchronously on this writing thread.
            base.WriteLine(value);
            if (value != null && value.Contains(text))
            {
                cancellation.Cancel();
            }
        }
    }
}
