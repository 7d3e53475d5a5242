/*
 * Converts the source statistics tables into target statistics groups in one pass. Every table is
 * loaded up front into dictionaries and lookups keyed by id, folder and group ids are resolved to
 * keys with at most one query each, then the groups are ordered by display order and each
 * statistic is turned into a group or top statistic DTO by ConvertStatistic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;

/// <summary>
/// Builds the target statistics groups from the source's statistics tables. A statistic with a
/// GroupStatistics row becomes a group statistic, one with a TopStatistics row a top statistic;
/// any other statistic is left out.
/// </summary>
internal static class StatisticsMigrator
{
    /// <summary>
    /// Report group type given to every group key: source group statistics only name groups.
    /// </summary>
    private const int GroupReportGroupType = 0;

    public static StatisticsGroupDto[] ConvertStatisticsGroups(SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        // ToDictionary throws on a repeated key, so GroupStatisticsId, TopStatisticsId and
        // TimelineId must each be unique in their tables.
        var groupStatistics = reader.GetGroupStatistics(cancellationToken).ToDictionary(x => x.GroupStatisticsId);
        var topStatistics = reader.GetTopStatistics(cancellationToken).ToDictionary(x => x.TopStatisticsId);
        // A lookup, since one group statistic has many member rows; asking it for an id with no
        // rows gives an empty sequence.
        var members = reader.GetGroupStatisticsGroup(cancellationToken).ToLookup(x => x.GroupStatisticsId);
        var schemaNames = reader.GetTimelines(cancellationToken).ToDictionary(x => x.TimelineId, x => x.TypeName);

        // Folder ids from members and from top statistics are merged so one GetFolders call serves
        // both; member rows (10,1,null), (10,2,null), (10,null,1) plus a top row on folder 1 give
        // groupIds {1,2} and folderIds {1}.
        int[] groupIds = members.SelectMany(x => x).Where(x => x.GroupId.HasValue).Select(x => x.GroupId.Value).Distinct().ToArray();
        int[] folderIds = members.SelectMany(x => x).Select(x => x.FolderId)
            .Concat(topStatistics.Values.Select(x => x.FolderId)).Where(x => x.HasValue).Select(x => x.Value).Distinct().ToArray();
        // The readers build an "in ()" list from the ids, so they are only asked for ids that exist.
        var groupKeys = groupIds.Length == 0 ? new Dictionary<int, string>() : reader.GetGroups(groupIds, cancellationToken).ToDictionary(x => x.GroupId, x => x.Key);
        var folderKeys = folderIds.Length == 0 ? new Dictionary<int, string>() : reader.GetFolders(folderIds, cancellationToken).ToDictionary(x => x.FolderId, x => x.Key);

        // A group with no statistics gets an empty array, and statistics whose group id matches no
        // group row are never reached.
        var statisticsByGroup = reader.GetStatistics(cancellationToken).ToLookup(x => x.StatisticsGroupId);
        return reader.GetStatisticsGroups(cancellationToken)
            .OrderBy(x => x.DisplayOrder)
            .Select(group => new StatisticsGroupDto(group.Name, group.StatisticsGroupType, group.DisplayOrder, group.GraphType, group.GroupBy,
                statisticsByGroup[group.StatisticsGroupId]
                    .Select(statistic => ConvertStatistic(statistic, schemaNames, groupStatistics, topStatistics, members, groupKeys, folderKeys))
                    .Where(x => x != null)
                    .ToArray()))
            .ToArray();
    }

    private static StatisticsDto ConvertStatistic(SourceDbStatistics statistic, Dictionary<int, string> schemaNames,
        Dictionary<int, SourceDbGroupStatistics> groupStatistics, Dictionary<int, SourceDbTopStatistics> topStatistics,
        ILookup<int, SourceDbGroupStatisticsGroup> members, Dictionary<int, string> groupKeys, Dictionary<int, string> folderKeys)
    {
        // Null when the statistic has no timeline or its timeline id is not among the loaded
        // timelines.
        string schemaName = statistic.TimelineId.HasValue && schemaNames.TryGetValue(statistic.TimelineId.Value, out string name) ? name : null;

        // The group check comes first, so a statistic with both a GroupStatistics and a
        // TopStatistics row becomes a group statistic; both tables share the statistic's own id.
        if (groupStatistics.TryGetValue(statistic.StatisticsId, out SourceDbGroupStatistics group))
        {
            var items = members[statistic.StatisticsId].ToArray();
            // Member rows whose group or folder key was not loaded are skipped rather than
            // failing; a row with both ids adds to both lists.
            return StatisticsDto.CreateGroupStatisticsDto(statistic.StatisticsId.ToString(), statistic.Name, statistic.Color, schemaName, statistic.StatisticsType,
                items.Where(x => x.GroupId.HasValue && groupKeys.ContainsKey(x.GroupId.Value))
                    .Select(x => new StatisticsGroupKeyDto(groupKeys[x.GroupId.Value], GroupReportGroupType)).ToArray(),
                items.Where(x => x.FolderId.HasValue && folderKeys.ContainsKey(x.FolderId.Value))
                    .Select(x => folderKeys[x.FolderId.Value]).ToArray(),
                group.Operator, statistic.IsVisible);
        }

        if (topStatistics.TryGetValue(statistic.StatisticsId, out SourceDbTopStatistics top))
        {
            string folderKey = top.FolderId.HasValue && folderKeys.TryGetValue(top.FolderId.Value, out string key) ? key : null;
            // TopType is stored as text and must parse as an integer, as '2' gives 2; other text
            // makes Int32.Parse throw and stops the whole conversion.
            return StatisticsDto.CreateTopStatisticsDto(statistic.Name, statistic.Color, schemaName, statistic.StatisticsType,
                top.TopCount, Int32.Parse(top.TopType), folderKey);
        }

        // The caller filters this null out, dropping the statistic from its group.
        return null;
    }
}
