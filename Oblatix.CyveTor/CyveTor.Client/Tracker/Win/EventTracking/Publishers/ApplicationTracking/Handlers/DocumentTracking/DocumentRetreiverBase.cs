using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking
{
    /// <summary>
    /// A retriever that first checks that the application is its own, then fetches the document.
    /// </summary>
    public abstract class DocumentRetreiverBase : IDocumentRetreiver
    {
        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            return CheckForProcess(application) ? GetDocumentInfo(application) : null;
        }

        protected abstract bool CheckForProcess(ApplicationInfo application);

        protected virtual DocumentInfo GetDocumentInfo(ApplicationInfo application)
        {
            return null;
        }
    }
}
