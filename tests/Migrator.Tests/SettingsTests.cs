using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared;
using Xunit;

// Job 12: settings, their fixes and the servers, from a source built with example/source-schema.sql.
public class SettingsTests : IDisposable
{
    private readonly string path = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".sdf");
    private readonly CancellationToken ct = CancellationToken.None;

    public SettingsTests()
    {
        Exec(File.ReadAllText(Schema()));
    }

    public void Dispose() => File.Delete(path);

    private static string Schema([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "example", "source-schema.sql");

    private void Exec(string sql, params object[] values)
    {
        using (var connection = new SqliteConnection("Data Source=" + path))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The source as the program finds it: ManicTime.sdf in the source data directory, with its
    /// serialized settings (a location the global settings may take) and the last data change id.
    /// </summary>
    private string[] Source(string location, bool? isDefault)
    {
        Exec("insert into StateVariables ([Key], Data) values ('SettingsSerialized', @p0), ('#12923', '42')", new JObject
        {
            ["DatabaseId"] = "db-1", ["InstanceName"] = location, ["IsDefaultInstanceName"] = isDefault,
            ["TextStyle"] = 2, ["MainWindowWidth"] = 100, ["MainWindowHeight"] = 700, ["FirstDayOfTimeSheetWeek"] = 1, ["TimeSheetWeekOffset"] = 1
        }.ToString());
        var directory = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        File.Copy(path, Path.Combine(directory, "ManicTime.sdf"));
        return new[] { "allowautoupgrade", "SourceDataDirectory=" + directory, "DataDirectory=" + directory + "-data" };
    }

    private static JObject TargetSettings(string[] args)
    {
        using (var connection = new SqliteConnection("Data Source=" + Path.Combine(args[1].Substring(20), "ManicTimeCore.db")))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = "select Value from Documents where Type = 'DynamicSettings'";
            return JObject.Parse((string)command.ExecuteScalar());
        }
    }

    [Fact]
    public void Job12_MigrateWritesCopiedFixedSettingsVersionAndServers()
    {
        Exec("insert into servers (data) values ('{\"ServerId\":1,\"Url\":\"http://one\"}'), ('{\"ServerId\":2,\"Url\":\"http://two\",\"Password\":\"pw\",\"SyncTagsFromServer\":true}')");
        var args = Source("/elsewhere", false);

        var info = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migrator.exe") }.Concat(args).Select(x => "\"" + x + "\"")))
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (var process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output + error.Result);
        }

        var settings = TargetSettings(args);
        Assert.Equal("db-1", (string)settings["DatabaseId"]);
        Assert.Equal("ExtraLarge", (string)settings["TextStyle"]);
        Assert.Equal(640, (int)settings["MainWindowWidth"]);
        Assert.Equal(700, (int)settings["MainWindowHeight"]);
        Assert.Equal(2, (int)settings["FirstDayOfTimeSheetWeek"]);
        Assert.Equal(0, (int)settings["TimeSheetWeekOffset"]);
        Assert.Equal(42, (int)settings["#12905"]);
        Assert.Equal("http://two", (string)settings["#12850"]["Url"]);
        Assert.Equal("pw", new DataProtector().Unprotect((string)settings["#12850"]["Password"]));
        Assert.Equal("http://one", (string)((JArray)settings["#12857"]).Single()["Url"]);
    }

    /// <summary>
    /// In process, to read the global settings after the run. Stored when marked not stored, or
    /// when unmarked and the default location; a source without servers writes no server settings.
    /// </summary>
    [Theory]
    [InlineData("/elsewhere", false, true)]
    [InlineData("/elsewhere", true, false)]
    [InlineData("/elsewhere", null, false)]
    [InlineData(null, null, true)]
    public void LocationIsStoredInGlobalSettingsOnlyAsTheRuleSays(string location, bool? isDefault, bool stored)
    {
        location = location ?? DatabaseLocations.Current.DefaultLocation;
        var args = Source(location, isDefault);

        var runAsync = typeof(Globals).Assembly.GetType("Program").GetMethod("RunAsync", BindingFlags.NonPublic | BindingFlags.Static);
        var result = ((Task<int>)runAsync.Invoke(null, new object[] { args, CancellationToken.None })).Result;
        Environment.ExitCode = 0;

        Assert.Equal(0, result);
        var value = Globals.ApplicationComponentContext.Resolve<GlobalAppSettings>().GetCurrent().GetValue("#13174");
        Assert.Equal(stored ? location : null, value);
        Assert.Null(TargetSettings(args)["#12850"]);
    }

    private static DynamicSettings Settings(string key, object value, string key2 = null, object value2 = null)
    {
        var settings = new DynamicSettings().Set(key, value);
        return key2 == null ? settings : settings.Set(key2, value2);
    }

    [Fact]
    public void TextStyleNumberBecomesItsNameAndAnUnknownOneTheNormalStyle()
    {
        var settings = Settings("TextStyle", 1L);
        MigrationStartupService.FixSettingsTextStyle(ref settings, ct);
        Assert.Equal("Large", settings.GetValue("TextStyle"));

        settings = Settings("TextStyle", 9L);
        MigrationStartupService.FixSettingsTextStyle(ref settings, ct);
        Assert.Equal("Normal", settings.GetValue("TextStyle"));
    }

    [Fact]
    public void MainWindowSmallerThanTheMinimumIsEnlarged()
    {
        var settings = Settings("MainWindowWidth", 160L, "MainWindowHeight", 900L);
        MigrationStartupService.FixSettingsMainWindowSizes(ref settings, ct);

        Assert.Equal(640, settings.GetValue("MainWindowWidth"));
        Assert.Equal(900L, settings.GetValue("MainWindowHeight"));
    }

    [Fact]
    public void WeekOffsetIsFoldedIntoTheFirstDay()
    {
        var settings = Settings("FirstDayOfTimeSheetWeek", 6L, "TimeSheetWeekOffset", 3L);
        MigrationStartupService.FixFirstDayOfTimeSheetWeekAndWeekOffset(ref settings, ct);

        Assert.Equal(2, settings.GetValue("FirstDayOfTimeSheetWeek"));
        Assert.Equal(0, settings.GetValue("TimeSheetWeekOffset"));
    }

    [Fact]
    public void ServersGetTargetIdsWithTheCurrentOneMarkedAndPasswordsProtected()
    {
        Exec("insert into servers (data) values ('{\"ServerId\":1,\"Url\":\"http://one\"}'), ('{\"ServerId\":2,\"Url\":\"http://two\",\"Password\":\"pw\",\"SyncTagsFromServer\":true}')");
        var info = new MigrationInfo();
        info.SourceServerIdToTargetServerIdMap[1] = "a";
        info.SourceServerIdToTargetServerIdMap[2] = "b";
        info.SetPrimaryServer(2);

        var result = MigrateServersCommand.Setup(new SourceDatabaseReader(path, null), new DataProtector(), info, ct);

        Assert.NotNull(result.Item1);
        var current = result.Item2.Single(x => x.Current);
        Assert.Equal("b", current.ServerId);
        Assert.Equal("pw", new DataProtector().Unprotect(current.Password));
        Assert.Null(result.Item2.Single(x => !x.Current).Password);
    }

    [Fact]
    public void NoServersGiveNoServerSettings()
    {
        Assert.Empty(MigrateServersCommand.Setup(new SourceDatabaseReader(path, null), new DataProtector(), new MigrationInfo(), ct).Item2);
    }
}
