/*
 * Finds the project open in Robot Structural Analysis by creating its "Robot.Application" COM
 * object, reading the file name of its current project and turning that path into a DocumentInfo.
 * The COM objects it takes are released in a finally block, whether a document is found, none is,
 * or an exception is thrown.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Oblatix.CyveTor.Common.Win32.COM;
using Oblatix.CyveTor.Common.Win32.Processes;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;

namespace Plugins.AutoCAD
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.KeepAliveForFiveMinutesAfterAppCloses)]
    public class RobotStructuralAnalysisRetriever : DocumentRetreiverBase
    {
        const uint RPC_E_SERVERCALL_RETRYLATER = 0x8001010A;

        private readonly Dictionary<string, DocumentInfo> m_lastOpenedDocuments = new Dictionary<string, DocumentInfo>();

        protected override bool CheckForProcess(ApplicationInfo application)
        {
            // Only a process named exactly Robot, in any letter case, is accepted.
            return application.ProcessName.Equals("Robot", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A project without a file name gives null here despite the ! operator, which only
        /// silences the nullable warning.
        /// </summary>
        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application) => GetProjectDocument()!;

        private DocumentInfo? GetProjectDocument()
        {
            dynamic? app = null;
            dynamic? project = null;
            try
            {
                // When no type is registered for the ProgID, MarshalEx.FindProgIdType is tried
                // instead.
                app = Activator.CreateInstance(Type.GetTypeFromProgID("Robot.Application") ?? MarshalEx.FindProgIdType("Robot.Application"));
                dynamic robot = ReflectionDynamicWrapperExtension.AsReflectionDynamic(app);

                // An instance that is not visible counts as no running program, and the exception
                // leaves the method only after the finally block has run.
                if (robot == null || robot.Visible == 0)
                    throw new InvalidOperationException("Robot Structural Analysis is not running.");

                project = robot?.Project;
                dynamic? doc = project != null ? ReflectionDynamicWrapperExtension.AsReflectionDynamic(project) : null;

                var name = (string)doc?.FileName;
                
                // A project with no file name, or no project at all, yields no document.
                if (string.IsNullOrEmpty(name))
                    return null;

                var docInfo = new DocumentInfo();

                // For example, C:\Models\Frame.rtd gives the file name Frame.rtd.
                docInfo.FilePath = name;
                docInfo.FileName = Path.GetFileName(name);
                docInfo.DocumentGroupName = "Robot Structural Analysis";

                return docInfo;
            }
            finally
            {
                // Releasing COM objects, we don't need them anymore.
                if (project != null && Marshal.IsComObject(project))
                    Marshal.ReleaseComObject(project);
                if (app != null && Marshal.IsComObject(app))
                    Marshal.ReleaseComObject(app);
            }
        }
    }
}
