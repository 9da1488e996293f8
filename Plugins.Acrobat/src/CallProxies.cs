// The obfuscator's call proxies that AcrobatRetreiver calls in place of plain calls. They are not in the repository;
// each is written from its name and its caller, and makes the one call it stands for.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Oblatix.CyveTor.Common.Win32.COM;
using Plugins.Acrobat;

internal static class DocumentRetreiverFactory
{
    public static object Invoke() => new AcrobatRetreiver();
}

internal static class ProcessNameProvider
{
    public static string Invoke(ApplicationInfo application) => application.ProcessName;
}

internal static class ProcessExeProvider
{
    public static string Invoke(ApplicationInfo application) => application.ExeFileName;
}

internal static class StringComparisonMatcher
{
    public static bool Invoke(string value, string other, StringComparison comparison) => string.Equals(value, other, comparison);
}

internal static class StringEquality
{
    public static bool Invoke(string value, string other) => value == other;
}

internal static class DocumentInfoReader
{
    public static DocumentInfo Invoke(AcrobatRetreiver retreiver) => (DocumentInfo)typeof(AcrobatRetreiver)
        .GetMethod("GetDocumentInfo", BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(retreiver, null);
}

internal static class TypeResolver
{
    public static Type Invoke(string progId) => Type.GetTypeFromProgID(progId) ?? MarshalEx.FindProgIdType(progId);
}

internal static class InstanceCreator
{
    public static object Invoke(Type type) => Activator.CreateInstance(type);
}

internal static class ReflectionInvoker
{
    public static object Invoke(object target, string memberName, BindingFlags bindingFlags, object[] args) => typeof(AcrobatRetreiver)
        .GetMethod("InvokeMember", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { target, memberName, bindingFlags, args });
}

internal static class ReflectionCall
{
    public static object Invoke(Type type, string memberName, BindingFlags bindingFlags, Binder binder, object target, object[] args) => type.InvokeMember(memberName, bindingFlags, binder, target, args);
}

internal static class TypeOfProvider
{
    public static Type Invoke(object target) => target.GetType();
}

internal static class ValueToString
{
    public static string Invoke(object value) => value.ToString();
}

internal static class StringContains
{
    public static bool Invoke(string text, string value) => text.Contains(value);
}

internal static class SubstringHelper
{
    public static string Invoke(string text, int startIndex, int length) => text.Substring(startIndex, length);
}

internal static class CharAtHelper
{
    public static char Invoke(string text, int index) => text[index];
}

internal static class StringReplacer
{
    public static string Invoke(string text, string oldValue, char newValue) => text.Replace(oldValue, newValue.ToString());
}

internal static class CharReplacer
{
    public static string Invoke(string text, char oldChar, char newChar) => text.Replace(oldChar, newChar);
}

internal static class PathSanitizer
{
    public static string Invoke(string path) => string.Concat(path.Where(c => !Path.GetInvalidPathChars().Contains(c)));
}

internal static class DocumentPathSetter
{
    public static void Invoke(DocumentInfo document, string path) => document.Path = path;
}

internal static class DocumentTitleSetter
{
    public static void Invoke(DocumentInfo document, string title) => document.Title = title;
}

internal static class DocumentTypeSetter
{
    public static void Invoke(DocumentInfo document, string application) => document.Application = application;
}

internal static class ExceptionLogger
{
    public static void Invoke(Exception exception) => Oblatix.CyveTor.Shared.Trace.Log(exception);
}

internal static class ObjectDisposer
{
    public static void Invoke(object comObject)
    {
        if (Marshal.IsComObject(comObject))
        {
            Marshal.ReleaseComObject(comObject);
        }
    }
}
