namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>What the path of a document names.</summary>
    public enum PathKind
    {
        None,
        File
    }
}
