namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// Tells which document the foreground application has open, when it is an application the retriever knows.
    /// </summary>
    public interface IDocumentRetreiver
    {
        /// <summary>The open document, or null.</summary>
        DocumentInfo GetDocument(ApplicationInfo application);
    }
}
