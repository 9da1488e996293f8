/*
 * Converts each saved source timesheet into the new timesheet record. The date range, threshold,
 * filter and aggregation settings are copied across. The selected timelines are rewritten as tag
 * sources: each entry is tried first as a server entry, then as a plain timeline id, and entries
 * that fit neither form are left out. Both forms rely on the migration info's maps from source to
 * target servers and timelines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Shared.Storage.Timesheets;

internal static class TimesheetMigrator
{
    public static Timesheet[] ConvertTimesheets(
        SourceDatabaseReader reader,
        MigrationInfo         migrationInfo,
        CancellationToken     cancellationToken)
    {
        // ToArray runs the lazy Select at once, so every timesheet is converted before this
        // returns.
        return reader.GetTimesheets(
                cancellationToken)
            .Select(
                x =>
                    Convert(
                        x,
                        migrationInfo))
            .ToArray();
    }

    private static Timesheet Convert(
        SourceTimeSheet    source,
        MigrationInfo migrationInfo)
    {
        var target = new Timesheet();

        // Without a saved date range, the start date falls back to -1 and both times to null;
        // otherwise the range type's number is stored.
        target.StartLocalDate = (int?)source.DateRangeViewSave?.DateRangeType ?? -1;
        target.StartLocalTime = source.DateRangeViewSave?.From.ToString();
        target.EndLocalTime   = source.DateRangeViewSave?.To.ToString();

        target.Threshold         = (int)source.ThresholdMilliseconds;
        target.FilterTagSequence = source.Filter.TagSequence;
        target.FilterExactMatch  = source.Filter.ExactMatch;
        // The filter's tag ids and the tag sources below are joined with the same shared
        // separator.
        target.FilterTagSource   = string.Join(Oblatix.CyveTor.Shared.Text.TagDomain, source.Filter.TagIds);

        target.TagSources = string.Join(
            Oblatix.CyveTor.Shared.Text.TagDomain,
            GetTagSources(
                source.TimelineSelectViewSave.SelectedTimelines,
                migrationInfo));

        target.AggregateTags             = source.Aggregation.AggregateTags;
        target.AggregateRepeatingHoursTo = source.Aggregation.AggregateRepeatingHoursTo;
        target.AggregateRepeatingTo      = source.Aggregation.AggregateRepeatingTo;
        target.ForceTagRepeating         = source.Aggregation.ForceTagRepeating;
        target.WorkHoursLimit            = source.WorkHoursLimit;
        // The source stores the opposite flag, so it is inverted.
        target.ShowEmptyDays             = !source.HideEmptyDays;
        target.TotalHoursDailyLimit      = source.TotalHoursDailyLimit;
        target.RoundTotals               = source.RoundTotals;
        // Migrated timesheets always start editable.
        target.IsReadOnly                = false;

        return target;
    }

    private static IEnumerable<string> GetTagSources(
        string[]      sourceTagSources,
        MigrationInfo migrationInfo)
    {
        foreach (var sourceTagSource in sourceTagSources)
        {
            // The server form is tried first, and the entry is read as a timeline id only when
            // that fails; an entry that passes neither check yields nothing.
            if (TryGetServerTagSource(
                    sourceTagSource,
                    migrationInfo,
                    out var targetTagSource)
                ||
                TryGetTimelineTagSource(
                    sourceTagSource,
                    migrationInfo,
                    out targetTagSource))
            {
                yield return targetTagSource;
            }
        }
    }

    private static bool TryGetServerTagSource(
        string        sourceTagSource,
        MigrationInfo migrationInfo,
        out string    targetTagSource)
    {
        targetTagSource = null;

        // An entry without the separator character cannot be a server entry.
        if (!sourceTagSource.Contains((char)Constants.GetInt(19)))
        {
            return false;
        }

        var parts = sourceTagSource.Split(
            (char)Constants.GetInt(19),
            StringSplitOptions.None);

        // The entry must split into exactly two parts: a source server id and a name.
        if (parts.Length != 2)
        {
            return false;
        }

        if (!int.TryParse(parts[0], out var sourceServerId))
        {
            return false;
        }

        if (!migrationInfo.SourceServerIdToTargetServerIdMap.TryGetValue(
                sourceServerId,
                out var targetServerId))
        {
            return false;
        }

        var expectedName = parts[1];
        targetTagSource = expectedName;

        // If the name is the key of any migrated timeline, the entry is not taken as a server
        // entry and falls through to the timeline check.
        if (migrationInfo.SourceTimelineIdToTargetTimelineMap.Values.Any(
                timeline => timeline.TimelineKey == expectedName))
        {
            return false;
        }

        // Example: with the server map sending 5 to 12 and a name part of "Work", the result is
        // the first resource text, then "12", then the second resource text, then "Work".
        targetTagSource = string.Concat(
            StringResources.GetString(13683),
            targetServerId,
            StringResources.GetString(13687),
            targetTagSource);

        return true;
    }

    private static bool TryGetTimelineTagSource(
        string        sourceTagSource,
        MigrationInfo migrationInfo,
        out string    targetTagSource)
    {
        targetTagSource = null;

        // Only an entry that parses as a whole number and is a key of the timeline map is
        // accepted.
        if (!int.TryParse(sourceTagSource, out var sourceTimelineId))
        {
            return false;
        }

        if (!migrationInfo.SourceTimelineIdToTargetTimelineMap.ContainsKey(sourceTimelineId))
        {
            return false;
        }

        var timeline = migrationInfo.SourceTimelineIdToTargetTimelineMap[sourceTimelineId];

        // The text placed after the prefix depends on the target timeline's schema: its source
        // address for one schema, its key for another, and its id for every other schema.
        if (timeline.SchemaName == StringResources.GetString(13685))
        {
            targetTagSource = StringResources.GetString(13669) + timeline.SourceAddress;
        }
        else if (timeline.SchemaName == StringResources.GetString(13673))
        {
            targetTagSource = StringResources.GetString(13663) + timeline.TimelineKey;
        }
        else
        {
            targetTagSource = StringResources.GetString(13635) + timeline.TimelineId;
        }

        return true;
    }
}
