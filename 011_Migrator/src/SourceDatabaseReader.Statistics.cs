using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal static class StatisticsMigrator
{
    private enum StatisticsKind
    {
        Primary = 0,
        Secondary = 1,
        Tertiary = 2,
        Quaternary = 3
    }

    private static readonly BiDictionary<StatisticsKind, string> StatisticsKinds = new BiDictionary<StatisticsKind, string>
    {
        { StatisticsKind.Primary, "Absolute" },
        { StatisticsKind.Secondary, "UserInput" },
        { StatisticsKind.Tertiary, "UserPresence" },
        { StatisticsKind.Quaternary, "UserAmount" }
    };

    public static StatisticsGroupDto[] BuildStatisticsGroups(SourceDatabaseReader reader, CancellationToken cancellationToken)
    {
        var statisticsGroups = reader.ReadStatisticsGroups(cancellationToken).ToArray();
        var statistics = reader.ReadStatistics(cancellationToken).ToArray();
        var topStatistics = reader.ReadTopStatistics(cancellationToken).ToArray();
        var groupStatistics = reader.ReadGroupStatistics(cancellationToken).ToArray();
        var groupStatisticsGroups = reader.ReadGroupStatisticsGroups(cancellationToken).ToArray();
        var timelines = reader.ReadTimelines(cancellationToken).ToArray();

        var result = new List<StatisticsGroupDto>();

        foreach (var group in statisticsGroups)
        {
            var statisticsForGroup = statistics.Where(t => group.StatisticsGroupId == t.StatisticsGroupId);
            var statisticsData = new List<StatisticsDto>();

            foreach (var statistic in statisticsForGroup)
            {
                // has group
                var statisticGroup = groupStatistics.FirstOrDefault(t => t.StatisticsId == statistic.StatisticsId);

                // has top
                var top = topStatistics.FirstOrDefault(t => t.StatisticsId == statistic.StatisticsId);

                // find timeline
                var timeline = timelines.FirstOrDefault(t => t.Id == statistic.TimelineId);
                var timelineData = timeline != null ? ReadTimelineData(timeline) : null;

                // is group
                if (statisticGroup != null)
                {
                    var groupGroup = groupStatisticsGroups.Where(t => t.StatisticsId == statistic.StatisticsId).ToArray();
                    var includedGroups = groupGroup.Where(t => t.IncludedGroups.HasValue).Select(t => t.IncludedGroups.Value).ToArray();
                    var excludedFolders = groupGroup.Where(t => t.ExcludedGroups.HasValue).Select(t => t.ExcludedGroups.Value).ToArray();

                    var groups = includedGroups.Any() ? SourceGroups.Read(reader, includedGroups, cancellationToken).ToArray() : new SourceGroup[0];
                    var groupFolders = groups.Where(t => t.FolderId.HasValue).Select(t => t.FolderId.Value).ToArray();

                    var folderPaths = groupFolders.Any() || excludedFolders.Any()
                        ? SourceFolders.Read(reader, groupFolders.Union(excludedFolders).Distinct().ToArray(), cancellationToken).ToDictionary(t => t.Id, t => GetFolderKey(timelineData, t))
                        : new Dictionary<int, string>();

                    var gKey = groups.Select(t => new StatisticsGroupKeyDto(
                        GetGroupKey(timelineData, t),
                        StatisticsGroupKeys.GetGroupType(timelineData, null, t.FolderId.HasValue ? folderPaths.GetValueOrDefault(t.FolderId.Value) : null))).ToArray();
                    var gExcludedKeys = excludedFolders.Select(t => folderPaths.GetValueOrDefault(t)).ToArray();

                    statisticsData.Add(new StatisticsDto(
                        Guid.NewGuid().ToString(),
                        statistic.Name,
                        statistic.Position,
                        timelineData,
                        statistic.Interval,
                        gKey,
                        gExcludedKeys,
                        statisticGroup.Properties,
                        statistic.Compact));
                    continue;
                }

                if (top != null)
                {
                    var groupId = !top.GroupId.HasValue ? null : GetFolderKey(timelineData, SourceFolders.Read(reader, new[] { top.GroupId.Value }, cancellationToken).Single());

                    statisticsData.Add(new StatisticsDto(
                        statistic.Name,
                        statistic.Position,
                        timelineData,
                        statistic.Interval,
                        top.TopLimit,
                        GetStatisticsKind(top.ValueType),
                        groupId));

                    continue;
                }
                statisticsData.Add(new StatisticsDto(
                    null,
                    statistic.Name,
                    statistic.Position,
                    null,
                    statistic.Interval,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null));
            }

            var groupDto = new StatisticsGroupDto(
                0,
                group.Name,
                group.FirstImportedDate,
                group.LastImportedDate,
                group.ImportedStatisticsCount,
                group.Compact,
                null,
                new Dictionary<string, string>(),
                statisticsData);
            result.Add(groupDto);
        }

        return result.ToArray();
    }

    private static string GetGroupKey(string timelineType, SourceGroup group)
    {
        StatisticsGroupKeys.FromGroup(timelineType, group, out var key, out _, out _, out _);
        return key;
    }

    private static string GetFolderKey(string timelineType, SourceFolder folder)
    {
        StatisticsGroupKeys.FromFolder(timelineType, folder, out var key, out _, out _);
        return key;
    }

    private static int GetStatisticsKind(string value)
    {
        return (int)StatisticsKinds[value];
    }

    private static string ReadTimelineData(SourceTimeline timeline)
    {
        var schema = ChangeLogSchemas.All.FirstOrDefault(_ => _.Id.ToString() == timeline.TimelineId);
        if (schema == null)
            throw new InvalidOperationException($"Unknown change log {timeline.TimelineId}");

        return schema.Id.ToString();
    }
}
