using System;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;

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
            return StringComparisonMatcher.Invoke(ProcessNameProvider.Invoke(application), StringResources.GetString(12272), (StringComparison)NumericTables.GetInt(0));
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
        {
            if (retrievalFailed) return null;
            if (!StringEquality.Invoke(lastProcessExe, ProcessExeProvider.Invoke(application)) || !StringEquality.Invoke(lastTitle, application.Title))
            {
                lastDocumentInfo = DocumentInfoReader.Invoke(this);
                lastProcessExe = ProcessExeProvider.Invoke(application);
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
                obj = InstanceCreator.Invoke(TypeResolver.Invoke(StringResources.GetString(12280)));
                obj2 = ReflectionInvoker.Invoke(obj, StringResources.GetString(12263), (global::System.Reflection.BindingFlags)NumericTables.GetInt(1), null);
                obj3 = ReflectionInvoker.Invoke(obj2, StringResources.GetString(12050), (global::System.Reflection.BindingFlags)NumericTables.GetInt(1), null);
                obj4 = ReflectionInvoker.Invoke(obj3, StringResources.GetString(12061), (global::System.Reflection.BindingFlags)NumericTables.GetInt(1), null);
                obj5 = ReflectionInvoker.Invoke(obj4, StringResources.GetString(12041), (global::System.Reflection.BindingFlags)NumericTables.GetInt(2), null);
                if (obj5 != null)
                {
                    string text = ValueToString.Invoke(obj5);
                    if (StringContains.Invoke(text, StringResources.GetString(12044)))
                    {
                        text = StringReplacer.Invoke(SubstringHelper.Invoke(text, NumericTables.GetInt(3), NumericTables.GetInt(3)), StringResources.GetString(12046), CharAtHelper.Invoke(text, NumericTables.GetInt(4)));
                        text = CharReplacer.Invoke(text, (char)NumericTables.GetInt(5), (char)NumericTables.GetInt(6));
                        var spp = new DocumentInfo();
                        DocumentPathSetter.Invoke(spp, PathSanitizer.Invoke(text));
                        DocumentTitleSetter.Invoke(spp, text);
                        DocumentTypeSetter.Invoke(spp, StringResources.GetString(12080));
                        return spp;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Invoke(ex);
                retrievalFailed = NumericTables.GetInt(3) != 0;
            }
            finally
            {
                if (obj4 != null)
                {
                    ObjectDisposer.Invoke(obj4);
                }
                if (obj3 != null)
                {
                    ObjectDisposer.Invoke(obj3);
                }
                if (obj2 != null)
                {
                    ObjectDisposer.Invoke(obj2);
                }
                if (obj != null)
                {
                    ObjectDisposer.Invoke(obj);
                }
            }
            return null;
        }

        private static object InvokeMember(
            object target,
            string memberName,
            global::System.Reflection.BindingFlags bindingFlags,
            params object[] args)
        {
            return ReflectionCall.Invoke(TypeOfProvider.Invoke(target), memberName, bindingFlags, null, target, args);
        }
    }
}
