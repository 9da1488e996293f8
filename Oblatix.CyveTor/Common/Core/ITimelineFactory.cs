using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Common.Core
{
    public interface ITimelineFactory
    {
        /// <summary>Creates a timeline of the given type, through the factory its plug-in registered.</summary>
        Timeline Create(string schemaVersion, string timelineTypeName);
    }
}
