using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared.Tags.Labels;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using Shared.Extensions;

internal class PinnedTagMapper
{
    public static PinnedTag[] MapPinnedTags(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        var sourcePinnedTags = sourceDatabaseReader.GetPinnedTags(cancellationToken);
        if (sourcePinnedTags == null)
        {
            return null;
        }

        // in the new version the billable tag is always next to tag note editor and is a label instead of a tag
        // need to convert it into a label again 

        return sourcePinnedTags.Select(ConvertToPinnedTag).ToArray();
    }

    private static PinnedTag ConvertToPinnedTag(SourcePinnedTag sourcePinnedTag)
    {
        var tagList = sourcePinnedTag.Tags.ToList();

        if (sourcePinnedTag.IsBillable)
        {
            tagList.Add(TagLabels.Billable);
        }

        return new PinnedTag
        {
            Tags = tagList.ToArray(),
            Notes = sourcePinnedTag.Notes.IfNullOrWhiteSpace(null),
            PinIndex = sourcePinnedTag.PinIndex
        };
    }
}
