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

        return new LastActiveTagController(sourceLastActiveTagController.Name);
    }

    public static LastStopwatchTag MapLastStopwatchTag(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastStopwatchTag = sourceDatabaseReader.GetLastStopwatchTag(cancellationToken);
        if (sourceLastStopwatchTag == null)
        {
            return null;
        }

        return new LastStopwatchTag(sourceLastStopwatchTag.Tags, sourceLastStopwatchTag.Notes);
    }

    public static LastTimerDurations MapLastTimerDurations(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourceLastTimerDuration = sourceDatabaseReader.GetLastTimerDuration(cancellationToken);
        if (sourceLastTimerDuration == null)
        {
            return null;
        }

        return new LastTimerDurations(sourceLastTimerDuration.DurationList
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

        var workTag = new TagNoteCombination(sourceLastPomodoroTag.WorkTags, sourceLastPomodoroTag.WorkNotes);
        var breakTag = new TagNoteCombination(sourceLastPomodoroTag.BreakTags, sourceLastPomodoroTag.BreakNotes);

        return new LastPomodoroTag(workTag, breakTag);
    }
}
