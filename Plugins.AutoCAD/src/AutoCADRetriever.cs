using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using Oblatix.CyveTor.Common.Win32;
using Oblatix.CyveTor.Common.Win32.COM;

namespace Plugins.AutoCAD
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.FETCH_ONCE)]
    public class AutoCADRetriever : DocumentRetreiverBase
    {
        private const uint RpcServerCallRetryLater = 0x8001010A;

        protected override bool CheckForProcess(ApplicationInfo application)
        {
            return application.Title.Contains("AutoCAD", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application) => GetActiveDocument();

        private readonly Dictionary<string, DocumentInfo> _openDocuments = new Dictionary<string, DocumentInfo>();
        
        private DocumentInfo GetActiveDocument()
        {
            dynamic oAcadApp = null;

            try
            {
                oAcadApp = ReflectionDynamicWrapper.GetActiveObject("AutoCAD.Application");

                var varDoc = ReflectionDynamicWrapperExtension.AsDynamic(oAcadApp).Document;
                var varFullName = ReflectionDynamicWrapperExtension.AsDynamic(varDoc).FullName;

                if (string.IsNullOrEmpty(varFullName))
                    return null;
                
                var docInfo = new DocumentInfo
                {
                    DocumentName = Path.GetFileName(varFullName),
                    Path = varFullName
                };
                docInfo.Tag = "Autodesk AutoCAD";

                return docInfo;
            }
            finally
            {
                if (oAcadApp != null && Marshal.IsComObject(oAcadApp))
                    Marshal.ReleaseComObject(oAcadApp);
            }
        }
    }
}
