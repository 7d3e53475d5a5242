using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server;
using Mono.Data.Sqlite;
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
