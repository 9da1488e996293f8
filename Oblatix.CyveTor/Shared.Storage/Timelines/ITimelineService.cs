namespace Shared.Storage.Timelines
{
    public interface ITimelineService
    {
        /// <summary>The timeline of a change log, with the schema of its timeline type (or else of its generic type).</summary>
        Timeline GetTimeline(string changeLogKey, string typeName, string genericTypeName);
    }
}
