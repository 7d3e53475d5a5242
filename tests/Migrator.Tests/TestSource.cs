using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// A source database made from example/source-schema.sql (copied beside the tests), alone in a new
/// folder under the file name the program looks for, and runs of the program on it.
/// </summary>
public sealed class TestSource : IDisposable
{
    public static readonly string SourceFile = FileName("_sourceDatabaseFileName");
    public static readonly string TargetFile = FileName("_tempDatabaseFileName");

    public readonly string Folder = NewFolder();
    public string DataFolder => Folder + "-data";
    public string SourcePath => Path.Combine(Folder, SourceFile);
    public string TargetPath => Path.Combine(Folder, TargetFile);
    public SourceDatabaseReader Reader => new SourceDatabaseReader(SourcePath, null);
    public string[] Arguments => new[] { "allowautoupgrade", "SourceDataDirectory=" + Folder, "DataDirectory=" + DataFolder };

    public TestSource()
    {
        Directory.CreateDirectory(Folder);
        Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "source-schema.sql")));
    }

    public void Dispose()
    {
        foreach (var folder in new[] { Folder, DataFolder })
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
    }

    public static string NewFolder() => Path.Combine(Path.GetTempPath(), "migrator-" + Guid.NewGuid().ToString("N"));

    // The program's own file names, read once from its configuration service.
    private static string FileName(string constant) =>
        (string)typeof(MigrateConfigurationStartupService).GetField(constant, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>Runs SQL on the source; values are @p0, @p1, ….</summary>
    public void Exec(string sql, params object[] values) => Command(SourcePath, sql, values, command => command.ExecuteNonQuery());

    /// <summary>The rows a query gives on the target.</summary>
    public List<object[]> Query(string sql, params object[] values) => Command(TargetPath, sql, values, command =>
    {
        var rows = new List<object[]>();
        using (var reader = command.ExecuteReader())
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        return rows;
    });

    /// <summary>The target's documents of one type, in the order they were written.</summary>
    public JObject[] Documents(string type) =>
        Query("select Value from Documents where Type = @p0 order by Id", type).Select(x => JObject.Parse((string)x[0])).ToArray();

    private static T Command<T>(string path, string sql, object[] values, Func<SqliteCommand, T> use)
    {
        using (var connection = new SqliteConnection("Data Source=" + path))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
            return use(command);
        }
    }

    /// <summary>The program as the host starts it: exit code, standard output, standard error.</summary>
    public static Tuple<int, string, string> Run(params string[] args)
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator.exe");
        var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(x => "\"" + x + "\"")))
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (var process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return Tuple.Create(process.ExitCode, output, error.Result);
        }
    }

    /// <summary>Migrates this source (with more arguments, if given) and asserts that it succeeded.</summary>
    public Tuple<int, string, string> Migrate(params string[] more)
    {
        var run = Run(Arguments.Concat(more).ToArray());
        Assert.True(run.Item1 == 0, run.Item2 + run.Item3);
        return run;
    }

    /// <summary>
    /// Program.RunAsync in this process, for tests that cancel it or read its container afterwards
    /// (their classes share the collection below, as the program's globals are static).
    /// </summary>
    public static int RunInProcess(string[] args, CancellationToken token)
    {
        var runAsync = typeof(Globals).Assembly.GetType("Program").GetMethod("RunAsync", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            return ((Task<int>)runAsync.Invoke(null, new object[] { args, token })).GetAwaiter().GetResult();
        }
        finally
        {
            Environment.ExitCode = 0;
        }
    }

    public const string InProcess = "in process";
}
