/*
 * Maps the last-used state of the tag tools, read from the source database, to its target types,
 * with one static method per kind. Each method asks the reader for its record and returns null
 * when the source has none. Otherwise it copies the fields across unchanged. The cancellation
 * token is only passed on to the reader.
 */
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;

internal class ActiveTagMapper
{
    public static LastActiveTagController MapLastActiveTagController(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastActiveTagController = sourceDatabaseReader.GetLastActiveTagController(cancellationToken);
        if (sourceLastActiveTagController == null)
        {
            return null;
        }

        // Only the controller's name is carried over.
        return new LastActiveTagController(sourceLastActiveTagController.Name);
    }

    public static LastStopwatchTag MapLastStopwatchTag(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastStopwatchTag = sourceDatabaseReader.GetLastStopwatchTag(cancellationToken);
        if (sourceLastStopwatchTag == null)
        {
            return null;
        }

        return new LastStopwatchTag(sourceLastStopwatchTag.LastTags, sourceLastStopwatchTag.LastNotes);
    }

    public static LastTimerDurations MapLastTimerDurations(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastTimerDuration = sourceDatabaseReader.GetLastTimerDurations(cancellationToken);
        if (sourceLastTimerDuration == null)
        {
            return null;
        }

        // Each source key and duration becomes a target pair, kept in the source list's order.
        return new LastTimerDurations(sourceLastTimerDuration.LastTimerDurationList
                .Select(x => new LastDurationKeyValuePair(x.Key, x.Value))
                .ToList());
    }

    public static LastPomodoroTag MapLastPomodoroTag(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastPomodoroTag = sourceDatabaseReader.GetLastPomodoroTag(cancellationToken);
        if (sourceLastPomodoroTag == null)
        {
            return null;
        }

        // The work side and the break side each pair their tags with their notes.
        var workTag = new TagNoteCombination(sourceLastPomodoroTag.LastWorkTags, sourceLastPomodoroTag.LastWorkNotes);
        var breakTag = new TagNoteCombination(sourceLastPomodoroTag.LastBreakTags, sourceLastPomodoroTag.LastBreakNotes);

        return new LastPomodoroTag(workTag, breakTag);
    }
}
