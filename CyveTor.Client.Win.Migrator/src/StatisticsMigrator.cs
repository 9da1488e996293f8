/*
 * Rebuilds the source's statistics groups as transfer objects for the new storage. Every needed
 * source table is read once into an array. For each group, its statistics are then matched in
 * memory, and each statistic becomes a group statistic, a top statistic or a plain one, in that
 * order of precedence. Group and folder keys come from the entity value factory, which is given
 * the timeline's schema name, and top-statistic kinds are turned from stored names into numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal static class StatisticsMigrator
{
    /// <summary>
    /// The explicit values are the numbers written into top statistics, so renumbering the members
    /// changes the migrated data.
    /// </summary>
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
        // Each table is materialised up front, so it is queried once; the lookups below are linear
        // scans over these arrays.
        var statisticsGroups = reader.GetStatisticsGroups(cancellationToken).ToArray();
        var statistics = reader.GetStatistics(cancellationToken).ToArray();
        var topStatistics = reader.GetTopStatistics(cancellationToken).ToArray();
        var groupStatistics = reader.GetGroupStatistics(cancellationToken).ToArray();
        var groupStatisticsGroups = reader.GetGroupStatisticsGroup(cancellationToken).ToArray();
        var timelines = reader.GetTimelines(cancellationToken).ToArray();

        var result = new List<StatisticsGroupDto>();

        foreach (var group in statisticsGroups)
        {
            var statisticsForGroup = statistics.Where(t => group.StatisticsId == t.StatisticsGroupId);
            var statisticsData = new List<StatisticsDto>();

            foreach (var statistic in statisticsForGroup)
            {
                // has group
                var statisticGroup = groupStatistics.FirstOrDefault(t => t.GroupStatisticsId == statistic.Id);

                // has top
                var top = topStatistics.FirstOrDefault(t => t.ItemId == statistic.Id);

                // find timeline
                var timeline = timelines.FirstOrDefault(t => t.TimelineId == statistic.TimelineId);
                // schemaName stays null when the statistic's timeline is not among the source
                // timelines, and that null is passed on to the key builders and the DTOs.
                var schemaName = timeline != null ? GetSchemaName(timeline) : null;

                // is group
                if (statisticGroup != null)
                {
                    // Each linking row may name a group to include, a folder to exclude, both or
                    // neither.
                    var groupGroup = groupStatisticsGroups.Where(t => t.GroupStatisticsId == statistic.Id).ToArray();
                    var includedGroups = groupGroup.Where(t => t.GroupId.HasValue).Select(t => t.GroupId.Value).ToArray();
                    var excludedFolders = groupGroup.Where(t => t.FolderId.HasValue).Select(t => t.FolderId.Value).ToArray();

                    // Groups are loaded only when some are named, so the reader is never asked for
                    // an empty id list.
                    var groups = includedGroups.Any() ? reader.GetGroups(includedGroups, cancellationToken).ToArray() : new SourceGroup[0];
                    var groupFolders = groups.Where(t => t.FolderId.HasValue).Select(t => t.FolderId.Value).ToArray();

                    // One folder query covers the folders of the included groups and the excluded
                    // folders; ToDictionary throws if the reader returns the same folder id twice.
                    var folderKeys = groupFolders.Any() || excludedFolders.Any()
                        ? reader.GetFolders(groupFolders.Union(excludedFolders).Distinct().ToArray(), cancellationToken).ToDictionary(t => t.FolderId, t => GetFolderKey(schemaName, t))
                        : new Dictionary<int, string>();

                    // Each group's type is worked out from the schema name and its folder's key,
                    // which is null for a group with no folder or whose folder was not returned.
                    var groupKeys = groups.Select(t => new StatisticsGroupKeyDto(
                        GetGroupKey(schemaName, t),
                        StatisticsGroupKeys.GetGroupType(schemaName, null, t.FolderId.HasValue ? folderKeys.GetValueOrDefault(t.FolderId.Value) : null))).ToArray();
                    // An excluded folder that was not returned maps to a null key, so the array
                    // keeps one entry per excluded folder id.
                    var excludedFolderKeys = excludedFolders.Select(t => folderKeys.GetValueOrDefault(t)).ToArray();

                    // Each group statistic gets a fresh GUID string as its id, so two runs of the
                    // migration give different ids.
                    statisticsData.Add(StatisticsDto.CreateGroupStatisticsDto(
                        Guid.NewGuid().ToString(),
                        statistic.Name,
                        statistic.Position,
                        schemaName,
                        statistic.Interval,
                        groupKeys,
                        excludedFolderKeys,
                        statisticGroup.Operator,
                        statistic.Compact));
                    // Because of this continue, a statistic with both a group row and a top row is
                    // migrated only as a group statistic.
                    continue;
                }

                if (top != null)
                {
                    // Single throws unless the reader returns exactly one folder for the top row's
                    // GroupId; with no GroupId the folder key is null.
                    var folderKey = !top.GroupId.HasValue ? null : GetFolderKey(schemaName, reader.GetFolders(new[] { top.GroupId.Value }, cancellationToken).Single());

                    statisticsData.Add(StatisticsDto.CreateTopStatisticsDto(
                        statistic.Name,
                        statistic.Position,
                        schemaName,
                        statistic.Interval,
                        top.ItemCount,
                        GetStatisticsKind(top.ItemType),
                        folderKey));

                    continue;
                }
                // A statistic with neither a group row nor a top row keeps only its name,
                // position, schema, interval and compact flag.
                statisticsData.Add(new StatisticsDto(
                    null,
                    statistic.Name,
                    statistic.Position,
                    schemaName,
                    statistic.Interval,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    statistic.Compact));
            }

            // The id is passed as 0, and the two values after Compact as null and
            // default(DateTime); the rest come from the source group.
            var groupDto = new StatisticsGroupDto(
                0,
                group.Name,
                group.FirstImportedDate,
                group.LastImportedDate,
                group.ImportedStatisticsCount,
                group.Compact,
                null,
                default(DateTime),
                statisticsData);
            result.Add(groupDto);
        }

        return result.ToArray();
    }

    private static string GetGroupKey(string timelineType, SourceGroup group)
    {
        EntityValueFactory.CreateGroupValues(timelineType, group, out var key, out _, out _, out _);
        return key;
    }

    private static string GetFolderKey(string timelineType, SourceFolder folder)
    {
        EntityValueFactory.CreateFolderValues(timelineType, folder, out var key, out _, out _);
        return key;
    }

    private static int GetStatisticsKind(string value)
    {
        // This is a reverse lookup by name, followed by the enum's number: "UserInput" gives
        // Secondary, which is 1.
        return (int)StatisticsKinds[value];
    }

    /// <summary>
    /// A timeline with no matching change log schema throws here, which stops the whole build.
    /// </summary>
    private static string GetSchemaName(SourceTimeline timeline)
    {
        var schema = ChangeLogSchemas.All.FirstOrDefault(_ => _.Id == timeline.TimelineId);
        if (schema == null)
            throw new InvalidOperationException($"Unknown change log {timeline.TimelineId}");

        return schema.Id.ToString();
    }
}
