using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using Oblatix.CyveTor.Common.Win32.COM;

namespace Plugins.Acrobat
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.LastDocument)]
    public class AcrobatRetreiver : DocumentRetreiverBase
    {
        private bool retrievalFailed;
        
        private string lastProcessExe;
        
        private string lastTitle;
        
        private DocumentInfo lastDocumentInfo;
        
        protected override bool CheckForProcess(ApplicationInfo application)
        {
            return string.Equals(application.ProcessName, StringResources.GetString(12272), (StringComparison)NumericTables.GetInt(0));
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
        {
            if (retrievalFailed) return null;
            if (lastProcessExe != application.ExeFileName || lastTitle != application.Title)
            {
                lastDocumentInfo = GetDocumentInfo();
                lastProcessExe = application.ExeFileName;
                lastTitle = application.Title;
            }
            return lastDocumentInfo;
        }

        private DocumentInfo GetDocumentInfo()
        {
            object obj = default;
            object obj2 = null;
            object obj3 = null;
            object obj4 = null;
            object obj5 = null;
            try
            {
                obj = Activator.CreateInstance(Type.GetTypeFromProgID(StringResources.GetString(12280)) ?? MarshalEx.FindProgIdType(StringResources.GetString(12280)));
                obj2 = InvokeMember(obj, StringResources.GetString(12263), (BindingFlags)NumericTables.GetInt(1), null);
                obj3 = InvokeMember(obj2, StringResources.GetString(12050), (BindingFlags)NumericTables.GetInt(1), null);
                obj4 = InvokeMember(obj3, StringResources.GetString(12061), (BindingFlags)NumericTables.GetInt(1), null);
                obj5 = InvokeMember(obj4, StringResources.GetString(12041), (BindingFlags)NumericTables.GetInt(2), null);
                if (obj5 != null)
                {
                    string text = obj5.ToString();
                    if (text.Contains(StringResources.GetString(12044)))
                    {
                        text = text.Substring(NumericTables.GetInt(3), NumericTables.GetInt(3)).Replace(StringResources.GetString(12046), text[NumericTables.GetInt(4)].ToString());
                        text = text.Replace((char)NumericTables.GetInt(5), (char)NumericTables.GetInt(6));
                        var documentInfo = new DocumentInfo();
                        documentInfo.Path = string.Concat(text.Where(c => !Path.GetInvalidPathChars().Contains(c)));
                        documentInfo.Title = text;
                        documentInfo.Application = StringResources.GetString(12080);
                        return documentInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                Oblatix.CyveTor.Shared.Trace.Log(ex);
                retrievalFailed = NumericTables.GetInt(3) != 0;
            }
            finally
            {
                if (obj4 != null && Marshal.IsComObject(obj4))
                {
                    Marshal.ReleaseComObject(obj4);
                }
                if (obj3 != null && Marshal.IsComObject(obj3))
                {
                    Marshal.ReleaseComObject(obj3);
                }
                if (obj2 != null && Marshal.IsComObject(obj2))
                {
                    Marshal.ReleaseComObject(obj2);
                }
                if (obj != null && Marshal.IsComObject(obj))
                {
                    Marshal.ReleaseComObject(obj);
                }
            }
            return null;
        }

        private static object InvokeMember(
            object target,
            string memberName,
            BindingFlags bindingFlags,
            params object[] args)
        {
            return target.GetType().InvokeMember(memberName, bindingFlags, null, target, args);
        }
    }
}
