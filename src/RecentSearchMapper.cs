using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;

/// <summary>
/// Maps the source's recent searches onto the migrated timelines.
/// </summary>
internal static class RecentSearchMapper
{
    /// <summary>
    /// Null when the source holds no recent searches. A search whose timeline was not migrated is
    /// left out.
    /// </summary>
    public static RecentSearches GetRecentSearches(SourceDatabaseReader reader, MigrationInfo migrationInfo, CancellationToken token)
    {
        var source = reader.GetRecentSearches(token);
        if (source?.Searches == null) return null;
        var timelines = migrationInfo.SourceTimelineIdToTargetTimelineMap;
        return new RecentSearches(source.Searches
            .Where(x => timelines.ContainsKey(x.TimelineId))
            .Select(x => new RecentSearchItem(x.SearchText, timelines[x.TimelineId].TimelineKey))
            .ToList());
    }
}
