using System.Collections.Generic;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.CustomTitle
{
    /// <summary>
    /// The documents already found, by process name and window title: the same window shows the same document.
    /// </summary>
    public class RecentFileCache
    {
        private readonly Dictionary<string, DocumentInfo> documents = new Dictionary<string, DocumentInfo>();

        /// <summary>Whether a document whose path no jump list gave is kept too.</summary>
        public bool ShouldEvenCacheDocWithNoPath { get; set; }

        public DocumentInfo TryGet(ApplicationInfo application)
        {
            return this.documents.TryGetValue(GetKey(application), out var document) ? document : null;
        }

        public void Set(ApplicationInfo application, DocumentInfo document)
        {
            this.documents[GetKey(application)] = document;
        }

        private static string GetKey(ApplicationInfo application)
        {
            return application.ProcessName + "\n" + application.Title;
        }
    }
}
