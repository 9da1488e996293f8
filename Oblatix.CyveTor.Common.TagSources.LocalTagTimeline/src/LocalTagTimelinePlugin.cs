/*
 * Registers the timeline repository with the service registry. Once the tag source service reports
 * that it is initialized, it creates a tag source instance for the local tag timeline, unless an
 * instance for it already exists.
 */
using System.Linq;
using Oblatix.CyveTor.Shared.Plugins;

namespace Oblatix.CyveTor.Common.TagSources.LocalTagTimeline;

[Plugin]
public class LocalTagTimelinePlugin
{
    private readonly TagSourceService _tagSourceService;

    public LocalTagTimelinePlugin(IServiceRegistry serviceRegistry, IEventHub eventHub, TagSourceService tagSourceService)
    {
        _tagSourceService = tagSourceService;

        serviceRegistry.RegisterInstance<LocalTagTimelineRepository>();

        eventHub.Subscribe<TagSourceServiceInitializedEvent>(OnTagSourceServiceInitialized);
    }

    private void OnTagSourceServiceInitialized(TagSourceServiceInitializedEvent subject)
    {
        // Instances with no tag source are skipped, and any instance whose tag source has this Id
        // counts as existing, so nothing new is created.
        if (subject.TagSourceInstances.All(t => t.TagSource == null || t.TagSource.ServiceInfo.Id != "CyveTor.TagSource.LocalTagTimeline"))
        {
            // SingleOrDefault throws if two tag sources share the Id and yields null if none is
            // registered; in that case nothing is saved.
            var localTagTimeLine = _tagSourceService.GetTagSources().SingleOrDefault(ts => ts.ServiceInfo.Id == "CyveTor.TagSource.LocalTagTimeline");

            if (localTagTimeLine != null)
            {
                _tagSourceService.SaveTagSourceInstance(TagSourceInstance.CreateNew(localTagTimeLine, "Local Tag Timeline", null, false, null));
            }
        }
    }
}
