namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>How long the document that a retriever returns may be kept before it is asked again.</summary>
    public enum DocumentCacheOption
    {
        Cache,
        FETCH_ONCE,
        LastDocument,
        PerProcess,
        CacheWholeProcess,
        CacheInAllReports,
        KeepAliveForFiveMinutesAfterAppCloses
    }
}
