using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Plugins
{
    public interface ITimelineEntityFactory
    {
        /// <summary>Creates a <typeparamref name="T"/> of the timeline's type, through the factories its plug-in registered.</summary>
        T Create<T>(Timeline timeline) where T : TimelineEntity;
    }
}
