/*
 * Reads the local tag timeline through the tagging message client and blocks on each asynchronous
 * call, so callers get plain values rather than tasks.
 */
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Client.Tagging.Messaging;
using Oblatix.CyveTor.Shared.Tags;
using Shared.Storage;

namespace Oblatix.CyveTor.Common.TagSources.LocalTagTimeline;

public class LocalTagTimelineRepository
{
    private readonly TaggingMessageClient _taggingMessageClient;

    public LocalTagTimelineRepository(TaggingMessageClient taggingMessageClient)
    {
        _taggingMessageClient = taggingMessageClient;
    }

    public RandomSequence GetCurrentTimestamp()
    {
        // .Result blocks the calling thread and wraps any failure, including a timeout, in an
        // AggregateException; the tag source's retry loop depends on this wrapping.
        return _taggingMessageClient.GetCurrentTagTimelineTimestampAsync(CancellationToken.None).Result;
    }

    public TagSourceItemWithUpdatedTimestamp[] GetTagSourceItems()
    {
        var recentTags = _taggingMessageClient.GetRecentTagsAsync(CancellationToken.None);

        // Each recent tag becomes one item: its combination is split into single tags in one
        // casing, and its change sequence becomes the item's timestamp.
        var tagSourceItems = recentTags.Result.Select(t => new TagSourceItemWithUpdatedTimestamp
        {
            Tags = TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(t.TagCombination),
            Notes = t.Notes,
            UpdatedTimestamp = t.ChangeSequence
        });

        return tagSourceItems.ToArray();
    }
}
