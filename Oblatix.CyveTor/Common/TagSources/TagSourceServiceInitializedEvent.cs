namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// Raised when the <see cref="TagSourceService"/> has loaded the saved tag source instances.
    /// </summary>
    public class TagSourceServiceInitializedEvent
    {
        public TagSourceServiceInitializedEvent(TagSourceInstance[] tagSourceInstances)
        {
            TagSourceInstances = tagSourceInstances;
        }

        public TagSourceInstance[] TagSourceInstances { get; }
    }
}
