using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;

internal partial class MigrationStartupService : IStartupService
{
    private const string TextStyleKey = "TextStyle";
    private const string MainWindowWidthKey = "MainWindowWidth";
    private const string MainWindowHeightKey = "MainWindowHeight";
    private const string FirstDayOfTimeSheetWeekKey = "FirstDayOfTimeSheetWeek";
    private const string TimeSheetWeekOffsetKey = "TimeSheetWeekOffset";
    private const string ProductTypeKey = "ProductType";
    private const int MinimumMainWindowWidth = 640;
    private const int MinimumMainWindowHeight = 480;

    /// <summary>
    /// The text styles by the number the source stores for them.
    /// </summary>
    private static readonly string[] TextStyles = { "Normal", "Large", "ExtraLarge" };

    /// <summary>
    /// Gives each source server its target id and marks the primary one: the server that tags are
    /// synchronized from, or else the first (by id). Takes the product type from the source
    /// settings. Settings and tag sources read these later.
    /// </summary>
    private Task LoadMigrationInfoAsync(MigrationInfo migrationInfo, CancellationToken ct)
    {
        var servers = sourceReader.ReadServers(ct).OrderBy(x => x.ServerId).ToArray();
        foreach (var server in servers)
            migrationInfo.SourceServerIdToTargetServerIdMap.Add(server.ServerId, Guid.NewGuid().ToString());
        migrationInfo.SetPrimaryServer((servers.FirstOrDefault(x => x.SyncTagsFromServer) ?? servers.FirstOrDefault())?.ServerId);
        migrationInfo.ProductType = Convert.ToInt32(sourceReader.GetSettings(ct).FirstOrDefault(x => x.Key == ProductTypeKey).Value);
        return Task.FromResult(true);
    }

    private void CopySourceSettings(MigrationInfo migrationInfo, ref DynamicSettings settings, CancellationToken ct)
    {
        foreach (var setting in sourceReader.GetSettings(ct))
            settings = settings.Set(setting.Key, setting.Value);
    }

    /// <summary>
    /// The source keeps the text style as a number; the target keeps its name. An unknown number
    /// becomes the normal style.
    /// </summary>
    internal static void FixSettingsTextStyle(ref DynamicSettings settings, CancellationToken ct)
    {
        var textStyle = settings.GetValue(TextStyleKey);
        if (textStyle == null)
            return;
        var index = Convert.ToInt32(textStyle);
        settings = settings.Set(TextStyleKey, index >= 0 && index < TextStyles.Length ? TextStyles[index] : TextStyles[0]);
    }

    /// <summary>
    /// A main window saved smaller than the target allows (as when it was minimized) opens at the
    /// smallest size instead.
    /// </summary>
    internal static void FixSettingsMainWindowSizes(ref DynamicSettings settings, CancellationToken ct)
    {
        var width = settings.GetValue(MainWindowWidthKey);
        if (width != null && Convert.ToInt32(width) < MinimumMainWindowWidth)
            settings = settings.Set(MainWindowWidthKey, MinimumMainWindowWidth);
        var height = settings.GetValue(MainWindowHeightKey);
        if (height != null && Convert.ToInt32(height) < MinimumMainWindowHeight)
            settings = settings.Set(MainWindowHeightKey, MinimumMainWindowHeight);
    }

    /// <summary>
    /// The source shifts its timesheet week by an offset in days from the first day; the target
    /// has the first day only, so the offset is folded into it and becomes 0.
    /// </summary>
    internal static void FixFirstDayOfTimeSheetWeekAndWeekOffset(ref DynamicSettings settings, CancellationToken ct)
    {
        var firstDay = settings.GetValue(FirstDayOfTimeSheetWeekKey);
        var offset = settings.GetValue(TimeSheetWeekOffsetKey);
        if (firstDay == null || offset == null)
            return;
        var day = ((Convert.ToInt32(firstDay) + Convert.ToInt32(offset)) % 7 + 7) % 7;
        settings = settings.Set(FirstDayOfTimeSheetWeekKey, day).Set(TimeSheetWeekOffsetKey, 0);
    }
}
