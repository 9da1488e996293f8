using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using Oblatix.CyveTor.Common.Win32.COM;

//
//    Adds specific support for the Visio
//
namespace Plugins.Visio
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.CacheWholeProcess)]    
    public class VisioRetriever : DocumentRetreiverBase
    {
        private const uint RPC_E_SERVERCALL_RETRYLATER = 0x8001010A;
        private readonly Dictionary<string, DocumentInfo> _cache = new Dictionary<string, DocumentInfo>();

        protected override bool CheckForProcess(ApplicationInfo application)
        {
            return application.Process.ProcessName.StartsWith("VISIO", StringComparison.OrdinalIgnoreCase);            
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application) => GetDocument();

        private DocumentInfo GetDocument()
        {
            dynamic visioApp = null;

            try
            {
                visioApp = MarshalEx.GetActiveObject("Visio.Application");
                var activeDocument = ReflectionDynamicWrapperExtension.AsDynamicWrapper(visioApp).ActiveDocument;

                var documentPath = ReflectionDynamicWrapperExtension.AsDynamicWrapper(activeDocument).FullName;
                if (string.IsNullOrEmpty(documentPath))
                    return null;

                return new DocumentInfo { Title = Path.GetFileName(documentPath), Path = documentPath, Name = "Document" };
            }
            finally
            {
                if (visioApp != null && Marshal.IsComObject(visioApp))
                    Marshal.ReleaseComObject(visioApp);
            }
        }
    }
}
