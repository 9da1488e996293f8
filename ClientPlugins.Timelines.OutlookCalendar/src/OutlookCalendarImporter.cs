/*
 * Reads Outlook appointments through late-bound COM calls, turns them into activities for a time
 * window, and lists the calendar folders Outlook has. GetEvents attaches to a running Outlook or
 * starts one. It then loads category groups and, for each selected calendar, restricts the items
 * to the window and builds one activity per matching appointment. Those activities are grouped by
 * category or by subject. GetAllCalendarFolders walks the folder tree recursively through
 * AddFolderItems. Every property or method access goes through InvokeMember, and COM references
 * are released with Marshal.ReleaseComObject once they are finished with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Win32.COM;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public static class OutlookCalendarImporter
    {
        /// <summary>
        /// Returns activities overlapping the window from..to, calling getNewGroup and
        /// getNewActivity once for each group or activity it creates; dayStartShift only affects
        /// how all-day events are matched.
        /// </summary>
        public static Activity[] GetEvents(List<OutlookCalendar> outlookCalendars, bool useCategories, Func<Group> getNewGroup, Func<Activity> getNewActivity, DateTime from, DateTime to, TimeSpan dayStartShift)
        {
            object outlook = null;
            try
            {
                try
                {
                    try
                    {
                        // An already running Outlook instance is tried first.
                        outlook = MarshalEx.GetActiveObject("Outlook.Application");
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        // Only a FileNotFoundException whose message mentions the missing CLSID is
                        // logged and retried once; any other one propagates, and a COMException
                        // from the retry falls through to the outer catch.
                        if (!ex.Message.Contains("Could not find CLSID for progID"))
                            throw;

                        ApplicationLog.WriteError(ex);
                        outlook = MarshalEx.GetActiveObject("Outlook.Application");
                    }
                }
                catch (COMException ex)
                {
                    ApplicationLog.WriteError(ex);
                    // When no running instance is available, a new one is created from the ProgID,
                    // using MarshalEx.FindProgIdType when the registry lookup returns null.
                    outlook = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application") ?? MarshalEx.FindProgIdType("Outlook.Application"));
                }

                var session = InvokeMember(outlook, "Session", System.Reflection.BindingFlags.GetProperty);

                var activities = new List<Activity>();
                var outlookGroups = new OutlookGroups();
                // The MAPI namespace serves categories and the default folder, while the session
                // object serves GetFolderFromID for explicitly chosen calendars.
                var mapiNamespace = InvokeMember(outlook, "GetNamespace", System.Reflection.BindingFlags.InvokeMethod,
                    "MAPI");
                try
                {
                    // Each Outlook category becomes a group whose display name, display key and
                    // source id are all the category name; a COMException while reading categories
                    // is ignored, so the import goes on without category groups.
                    var categories = (System.Collections.IEnumerable)InvokeMember(mapiNamespace, "Categories", System.Reflection.BindingFlags.GetProperty);

                    foreach (dynamic category in categories)
                    {
                        var group = getNewGroup();
                        group.DisplayName =
                            InvokeMember(category, "Name", System.Reflection.BindingFlags.GetProperty).ToString();
                        group.DisplayKey = group.DisplayName;
                        group.Color =
                            OutlookGroups.MapOutlookColorToColor(
                                (int) InvokeMember(category, "Color", System.Reflection.BindingFlags.GetProperty));
                        group.SourceId = group.DisplayName;
                        outlookGroups.Add(group);
                    }
                    if (Marshal.IsComObject(categories)) Marshal.ReleaseComObject(categories);
                }
                catch (COMException)
                {
                }

                // The filter keeps items that start no later than to and end no earlier than from,
                // so they overlap the window; both dates are written with the "g" format of the
                // current culture.
                var restrinction = $"[Start] <= '{to.ToString("g")}' AND [End] >= '{from.ToString("g")}'";
                foreach (var outlookCalendar in outlookCalendars)
                {
                    dynamic calendarFolder;
                    // A null id selects the default folder obtained through GetDefaultFolder with
                    // the constant 9; any other id is resolved with GetFolderFromID.
                    if (outlookCalendar.OutlookCalendarId == null)
                    {
                        calendarFolder = InvokeMember(mapiNamespace,
                            "GetDefaultFolder", System.Reflection.BindingFlags.InvokeMethod, new object[] { 9 });
                    }
                    else
                    {
                        calendarFolder = InvokeMember(session, "GetFolderFromID", System.Reflection.BindingFlags.InvokeMethod, outlookCalendar.OutlookCalendarId);
                    }

                    var calendarFolderItems = InvokeMember(calendarFolder, "Items", System.Reflection.BindingFlags.GetProperty);

                    // A group built from the calendar's own name and color is handed to
                    // SetDefaultGroup before this calendar's items are grouped.
                    var group = getNewGroup();
                    group.Color = outlookCalendar.Color;
                    group.DisplayName = outlookCalendar.Name;
                    group.DisplayKey = group.DisplayName;
                    group.SourceId = outlookCalendar.OutlookCalendarId;
                    outlookGroups.SetDefaultGroup(group);

                    // Recurrence expansion and sorting by [Start] are set on the item collection
                    // before Restrict is called on it.
                    InvokeMember(calendarFolderItems, "IncludeRecurrences", System.Reflection.BindingFlags.SetProperty, true);
                    InvokeMember(calendarFolderItems, "Sort", System.Reflection.BindingFlags.InvokeMethod, "[Start]", true);

                    var restrictedItems = InvokeMember(calendarFolderItems, "Restrict", System.Reflection.BindingFlags.InvokeMethod, restrinction);
                    var appointmentItem = InvokeMember(restrictedItems, "GetFirst", System.Reflection.BindingFlags.InvokeMethod);

                    // The subject lookup is rebuilt for every calendar, so the same subject in two
                    // calendars yields two distinct groups.
                    var groupLookup = new Dictionary<string, Group>();
                    // Items are walked with GetFirst/GetNext until null, and each item is released
                    // before the next one is fetched.
                    while (appointmentItem != null)
                    {
                        var appointmentStart = (DateTime)InvokeMember(appointmentItem, "Start", System.Reflection.BindingFlags.GetProperty);
                        var appointmentEnd = (DateTime)InvokeMember(appointmentItem, "End", System.Reflection.BindingFlags.GetProperty);
                            
                        var isAllDayEvent = (bool)InvokeMember(appointmentItem, "AllDayEvent", System.Reflection.BindingFlags.GetProperty);
                        // Timed events must overlap the window and have positive length, so a
                        // 10:00–10:00 appointment is dropped while 8:30–9:30 against 9:00–10:00 is
                        // kept; all-day events are kept only when their unshifted start is on or
                        // before the shifted start date of from.
                        if ((!isAllDayEvent && appointmentStart <= to && appointmentEnd >= from && appointmentStart < appointmentEnd)
                            || (isAllDayEvent && appointmentStart.FromUnshiftedDateTime() <= from.AsStartDate(dayStartShift)))
                        {
                        var subject =
                            InvokeMember(appointmentItem, "Subject", System.Reflection.BindingFlags.GetProperty).ToString();
                        var location =
                            InvokeMember(appointmentItem, "Location", System.Reflection.BindingFlags.GetProperty).ToString();
                        var globalAppointmentID =
                            InvokeMember(appointmentItem, "GlobalAppointmentID", System.Reflection.BindingFlags.GetProperty)
                                .ToString();
                        var recurrenceID =
                            InvokeMember(appointmentItem, "RecurrenceID", System.Reflection.BindingFlags.GetProperty)
                                .ToString();
                        var activity = getNewActivity();
                        activity.SourceId = globalAppointmentID;
                        // For example, subject "Standup" with location "Room 2" gives "Standup
                        // [Room 2]", and an empty location adds nothing.
                        activity.DisplayName = subject + (!string.IsNullOrEmpty(location) ? $" [{location}]" : "");
                        var itemCategories = InvokeMember(appointmentItem, "Categories", System.Reflection.BindingFlags.GetProperty).ToString();
                        if (useCategories)
                        {
                            // With categories on, the group comes from the item's raw category
                            // string.
                            activity.Group = outlookGroups.GetGroup(itemCategories);
                        }
                        else
                        {
                                // Otherwise the subject names the group, matched
                                // case-insensitively through ToLower; the first spelling seen
                                // becomes the display name, and the color is taken from
                                // RandomColorGenerator.GetRandomColor with that subject.
                                var groupName = subject;
                                if (!groupLookup.ContainsKey(groupName.ToLower()))
                            {
                                var newGroup = getNewGroup();
                                    newGroup.DisplayName = groupName;
                                newGroup.DisplayKey = newGroup.DisplayName;
                                newGroup.Color = RandomColorGenerator.GetRandomColor(groupName);
                                    newGroup.SourceId = groupName;
                                    groupLookup.Add(groupName.ToLower(), newGroup);
                            }

                                activity.Group = groupLookup[groupName.ToLower()];
                        }

                        // The recurrence id is kept next to the GlobalAppointmentID used as
                        // SourceId.
                        activity.AdditionalData = recurrenceID;
                            if(isAllDayEvent)
                            {
                                // All-day events cover the whole requested window and are marked
                                // active.
                                activity.StartTime = from;
                                activity.EndTime = to;
                                activity.IsActive = true;
                            }
                            else
                            { 
                        // Timed events are clipped to the window: a 9:00–17:00 window with a
                        // 16:00–18:00 appointment gives 16:00–17:00.
                        activity.StartTime = from > appointmentStart ? from : appointmentStart;
                        activity.EndTime = to < appointmentEnd ? to : appointmentEnd;
                            }
                        activities.Add(activity);
                        }
                        if (Marshal.IsComObject(appointmentItem)) Marshal.ReleaseComObject(appointmentItem);
                        appointmentItem = InvokeMember(restrictedItems, "GetNext", System.Reflection.BindingFlags.InvokeMethod);
                    }

                    if (Marshal.IsComObject(restrictedItems)) Marshal.ReleaseComObject(restrictedItems);
                    if (Marshal.IsComObject(calendarFolder)) Marshal.ReleaseComObject(calendarFolder);
                }

                if (Marshal.IsComObject(mapiNamespace)) Marshal.ReleaseComObject(mapiNamespace);
                if (Marshal.IsComObject(session)) Marshal.ReleaseComObject(session);
                return activities.ToArray();
            }
            finally
            {
                // The Outlook object is released here whether or not an exception left the try
                // block.
                if (outlook != null)
                    if (Marshal.IsComObject(outlook)) Marshal.ReleaseComObject(outlook);
            }
        }


        /// <summary>
        /// Always creates the Outlook object through Activator instead of first looking for a
        /// running one, then walks the top-level folders starting with an empty path at level 0.
        /// </summary>
        public static List<OutlookCalendarFolder> GetAllCalendarFolders()
        {
            object outlook = null;
            try
            {
                outlook = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application") ?? MarshalEx.FindProgIdType("Outlook.Application"));
                var mapiNamespace = InvokeMember(outlook, "GetNamespace", System.Reflection.BindingFlags.InvokeMethod,
                    "MAPI");

                var folders = InvokeMember(mapiNamespace, "Folders", System.Reflection.BindingFlags.GetProperty);

                var outlookCalendarFolders = new List<OutlookCalendarFolder>();
                AddFolderItems(outlookCalendarFolders, "", folders, 0);

                if (Marshal.IsComObject(mapiNamespace)) Marshal.ReleaseComObject(mapiNamespace);
                if (Marshal.IsComObject(folders)) Marshal.ReleaseComObject(folders);

                return outlookCalendarFolders;
            }
            finally
            {
                if (outlook != null)
                    if (Marshal.IsComObject(outlook)) Marshal.ReleaseComObject(outlook);
            }
        }
        
        /// <summary>
        /// Appends each folder whose DefaultItemType is 1 with its EntryID and a backslash-joined
        /// path, e.g. "Mailbox\Calendar", then recurses into its subfolders at level + 1.
        /// </summary>
        static void AddFolderItems(List<OutlookCalendarFolder> outlookCalendarFolders, string currentRootFolderpath, dynamic mapiNamespaceFolder, int level)
        {
            var innerFolder = InvokeMember(mapiNamespaceFolder, "GetFirst", System.Reflection.BindingFlags.InvokeMethod);
            while (innerFolder != null)
            {
                // An error on one folder is logged and skipped; the finally block still releases
                // it and moves on to its next sibling.
                try
                {
                    var defaultItemType = InvokeMember(innerFolder, "DefaultItemType", System.Reflection.BindingFlags.GetProperty);
                    var folderName = InvokeMember(innerFolder, "Name", System.Reflection.BindingFlags.GetProperty);
                    if ((int)defaultItemType == 1)
                    {
                        var entryID = InvokeMember(innerFolder, "EntryID", System.Reflection.BindingFlags.GetProperty);
                        outlookCalendarFolders.Add(new OutlookCalendarFolder
                        {
                                Name =
                                    string.IsNullOrEmpty(currentRootFolderpath) ? folderName.ToString() :
                                    (currentRootFolderpath + "\\" + (folderName != null ? folderName.ToString() : null)),
                            Id = entryID.ToString(),
                        });
                    }

                    var subFolders = InvokeMember(innerFolder, "Folders", System.Reflection.BindingFlags.GetProperty);

                    //calendar folders are always searched, other folders only on the first two levels, level starts from 0
                    if ((int)defaultItemType == 1 || level <= 1)
                    {
                        // The path handed to subfolders is built the same way as the Name above.
                        string nextCurrentRootFolderpath =
                            string.IsNullOrEmpty(currentRootFolderpath) ? folderName.ToString() :
                            (currentRootFolderpath + "\\" + (folderName != null ? folderName.ToString() : null));

                        AddFolderItems(outlookCalendarFolders, nextCurrentRootFolderpath, subFolders, level + 1);
                    }

                    if (Marshal.IsComObject(subFolders)) Marshal.ReleaseComObject(subFolders);
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteError(ex);
                }
                finally
                {
                    if (Marshal.IsComObject(innerFolder)) Marshal.ReleaseComObject(innerFolder);
                    innerFolder = InvokeMember(mapiNamespaceFolder, "GetNext", System.Reflection.BindingFlags.InvokeMethod);
                }
            }
        }

        /// <summary>
        /// Calls the member by name through Type.InvokeMember on the object's runtime type, passing
        /// the arguments positionally; the dynamic result is cast by callers (DateTime, bool, int)
        /// or converted with ToString.
        /// </summary>
        private static dynamic InvokeMember(dynamic obj, string action, System.Reflection.BindingFlags bindingFlags, params object[] parameters)
        {
            return obj.GetType().InvokeMember(action, bindingFlags, null, obj, parameters);
        }
    }
}
