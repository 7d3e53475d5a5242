using System;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared;
using Xunit;

// Settings, their fixes and the servers.
[Collection(TestSource.InProcess)]
public class SettingsTests : IDisposable
{
    private readonly TestSource source = new TestSource();

    public void Dispose() => source.Dispose();

    /// <summary>
    /// The source's serialized settings (with a location the global settings may take) and its
    /// last data change id.
    /// </summary>
    private void Settings(string location, bool? isDefault)
    {
        source.Exec("insert into StateVariables ([Key], Data) values ('SettingsSerialized', @p0), ('#12923', '42')", new JObject
        {
            ["DatabaseId"] = "db-1", ["InstanceName"] = location, ["IsDefaultInstanceName"] = isDefault,
            ["TextStyle"] = 2, ["MainWindowWidth"] = 100, ["MainWindowHeight"] = 700, ["FirstDayOfTimeSheetWeek"] = 6, ["TimeSheetWeekOffset"] = 3
        }.ToString());
    }

    private JObject TargetSettings() => source.Documents("DynamicSettings").Single();

    [Fact]
    public void MigrateWritesCopiedFixedSettingsVersionAndServers()
    {
        source.Exec("insert into servers (data) values ('{\"ServerId\":1,\"Url\":\"http://one\"}'), ('{\"ServerId\":2,\"Url\":\"http://two\",\"Password\":\"pw\",\"SyncTagsFromServer\":true}')");
        Settings("/elsewhere", false);

        source.Migrate();

        var settings = TargetSettings();
        Assert.Equal("db-1", (string)settings["DatabaseId"]);
        Assert.Equal("ExtraLarge", (string)settings["TextStyle"]);
        Assert.Equal(640, (int)settings["MainWindowWidth"]);
        Assert.Equal(700, (int)settings["MainWindowHeight"]);
        // Day 6 shifted by 3 wraps round the week to day 2.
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
        Settings(location, isDefault);

        Assert.Equal(0, TestSource.RunInProcess(source.Arguments, CancellationToken.None));

        var value = Globals.ApplicationComponentContext.Resolve<GlobalAppSettings>().GetCurrent().GetValue("#13174");
        Assert.Equal(stored ? location : null, value);
        Assert.Null(TargetSettings()["#12850"]);
    }

    [Fact]
    public void UnknownTextStyleBecomesTheNormalStyle()
    {
        var settings = new DynamicSettings().Set("TextStyle", 9L);

        MigrationStartupService.FixSettingsTextStyle(ref settings, CancellationToken.None);

        Assert.Equal("Normal", settings.GetValue("TextStyle"));
    }
}
