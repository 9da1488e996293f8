/*
 * Builds the column/value sets the migrator writes for folders, groups, group lists and activities
 * read from a source timeline store. Each Create method takes key, name and display name from the
 * per-timeline-type helpers CreateFolderValues and CreateGroupValues. It then remaps source
 * integer ids to target ids through the dictionaries passed in and wraps the pairs with
 * EntityValues.FromKeyValuePairs. The id maps must already hold every referenced source id, so
 * folders must be migrated before groups, and groups before group lists and activities; a missing
 * id makes the dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Plugins.Timelines.ComputerUsage;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public static partial class EntityValueFactory
    {
        
        public static EntityValues CreateFolder(string timelineType, SourceFolder folder)
        {
            // The derived key becomes Folder.Id, while the source DisplayName is stored unchanged
            // as UserDisplayName, next to the derived displayName.
            CreateFolderValues(timelineType, folder, out string key, out string name, out string displayName);

            var values = new[]
            {
                KeyValuePair.Create(SchemaColumns.Folder.Id, (object)key),
                KeyValuePair.Create(SchemaColumns.Folder.Name, (object)name),
                KeyValuePair.Create(SchemaColumns.Folder.UserDisplayName, (object)folder.DisplayName),
                KeyValuePair.Create(SchemaColumns.Folder.DisplayName, (object)displayName),
            };

            return EntityValues.FromKeyValuePairs(values);
        }

        public static EntityValues CreateGroup(
            string timelineType,
            SourceGroup group,
            Dictionary<int, int> folderIdMap)
        {
            // The returned values already have any Group.DisplayName entry removed, so the
            // DisplayName pair appended below is the only one.
            CreateGroupValues(timelineType, group, out string key, out string name, out string displayName, out KeyValuePair<string, object>[] values);

            // HashCode gets the raw source Key, while Key gets the derived key. FolderId is null
            // for a group without a folder; otherwise folderIdMap must contain that id.
            // IsAutoDeletable is null when DeleteWhenNotUsed is true and false otherwise.
            values = values
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.Key, (object)key))
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.HashCode, (object)group.Key))
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.UserDisplayName, (object)group.DisplayName))
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.DisplayName, (object)displayName))
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.SourceDisplayName, (object)group.SourceDisplayName))
                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.DisplaySource, (object)group.DisplaySource))
                .AppendItem(
                    KeyValuePair.Create<string, object>(
                        SchemaColumns.Group.FolderId,
                        group.FolderId.HasValue ? folderIdMap[group.FolderId.Value] : (int?)null))

                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.TokenColumnValue, (object)name))

                .AppendItem(
                    KeyValuePair.Create(SchemaColumns.Group.IsAutoDeletable,
                        (object)(group.DeleteWhenNotUsed ? (bool?)null : false)))
                .ToArray();

            return EntityValues.FromKeyValuePairs(values);
        }

        public static EntityValues CreateGroupList(
            SourceGroupList groupList,
            Dictionary<int, int> groupIdMap)
        {
            // The parent id and every group id are remapped through groupIdMap, so a missing id
            // throws. IsDeleted follows the same rule as IsAutoDeletable: null when
            // DeleteWhenNotUsed is true, otherwise false.
            var values = new[]
            {
                KeyValuePair.Create(SchemaColumns.GroupList.ParentGroupListId, (object)groupList.ParentGroupListId.Null(p => groupIdMap[p])),
                KeyValuePair.Create(SchemaColumns.GroupList.GroupIds, (object)groupList.GroupIds.Select(gid => groupIdMap[gid]).ToArray()),
                KeyValuePair.Create(SchemaColumns.GroupList.IsDeleted, (object)(groupList.DeleteWhenNotUsed ? (bool?)null : false))
            };

            return EntityValues.FromKeyValuePairs(values);
        }

        public static EntityValues CreateActivity(
            string timelineType,
            SourceActivity activity,
            Dictionary<int, string> groupKeyHashes,
            Dictionary<int, int> groupIdMap,
            Dictionary<int, int> groupListIdMap,
            Dictionary<int, int> relatedActivityIdMap)
        {
            // When the start and end times yield no interval, the activity is not migrated and the
            // caller receives null, so callers must check for it.
            var activityTimeInterval = ToActivityTimeInterval(activity.StartLocalTime, activity.EndLocalTime);
            if (activityTimeInterval == null)
                return null;

            // Only ComputerUsage timelines compute IsActive, by an ordinal case-insensitive check
            // for ComputerUsageKeys.Active in the group's key hash. This requires GroupId to have
            // a value that is present in groupKeyHashes; every other type gets null.
            var isActive = timelineType == ChangeLogSchemas.ComputerUsage
                        ? groupKeyHashes[activity.GroupId.Value].NullOrEmpty().Contains(
                            ComputerUsageKeys.Active,
                            StringComparison.OrdinalIgnoreCase)
                        : (bool?)null;

            // Activities on Tag timelines are stored without a title.
            var activityTitle = timelineType != ChangeLogSchemas.Tag
                                ? activity.Title
                                : null;

            // Text-data pairs come first, with related activity ids remapped through
            // relatedActivityIdMap; the title, ids, IsActive and time interval follow them.
            var values = SourceEntityTextDataHelper.GetMappedValuesFromTextData(activity.TextData, relatedActivityIdMap)
                .AppendItem(KeyValuePair.Create(SchemaColumns.Activity.Title, (object)activityTitle))
                .AppendItem(KeyValuePair.Create<string, object>(SchemaColumns.Activity.GroupId, activity.GroupId.HasValue ? groupIdMap[activity.GroupId.Value] : (int?)null))
                .AppendItem(KeyValuePair.Create<string, object>(SchemaColumns.Activity.GroupListId, activity.GroupListId.HasValue ? groupListIdMap[activity.GroupListId.Value] : (int?)null))
                .AppendItem(KeyValuePair.Create(SchemaColumns.Activity.IsActive, (object)isActive))
                .AppendItem(activityTimeInterval.ToKeyValuePair())
                .ToArray();

            return EntityValues.FromKeyValuePairs(values);
        }

        public static void CreateFolderValues(
            string timelineType, 
            SourceFolder folder, 
            out string key, 
            out string name, 
            out string displayName)
        {

            // Document folders take key from Key, falling back to Name when Key is null, and take
            // name from Key.NullOrEmpty() with the same fallback. displayName is Name, except that
            // it is null when Key.NullOrEmpty() is null or Name is empty.
            if (timelineType == ChangeLogSchemas.Document)
            {
                key = folder.Key ?? folder.Name;

                name = folder.Key.NullOrEmpty() ?? folder.Name;

                displayName = folder.Key.NullOrEmpty() == null
                                || folder.Name == string.Empty ?
                              null :
                              folder.Name;
            }
            else
            {
                // Every other timeline type uses Name as both key and name and has no display
                // name.
                key = name = folder.Name;

                displayName = null;
            }
        }

        public static void CreateGroupValues(
            string timelineType,
            SourceGroup group,
            out string key,
            out string name,
            out string displayName,
            out KeyValuePair<string, object>[] values)
        {
            // Group text data is mapped with an empty id map, since groups carry no
            // related-activity ids to remap.
            values = SourceEntityTextDataHelper.GetMappedValuesFromTextData(group.TextData, new Dictionary<int, int>()).ToArray();

            // For ComputerUsage, the name is Key.ToDisplayName() or, failing that, Name.
            // displayName keeps the original Name only when it is non-empty and differs from that
            // name.
            if (timelineType == ChangeLogSchemas.ComputerUsage)
            {
                key = group.Key.NullOrEmpty() ?? group.Name;
                name = group.Key.ToDisplayName() ??
                        group.Name;

                displayName = !group.Name.IsNullOrEmpty() && name != group.Name ?
                    group.Name :
                    null;
            }
            else if (timelineType == ChangeLogSchemas.Application)
            {
                    // SingleOrDefault throws if an entry appears more than once; an absent entry
                    // gives a null value.
                    var uid = (string)values.SingleOrDefault(x => x.Key == "mic-process-id").Value;
                    var exeName = (string)values.SingleOrDefault(x => x.Key == "mic-exe-name").Value;
                    var regKey = (string)values.SingleOrDefault(x => x.Key == "mic-reg-key").Value;

                // For example, uid "12" with exeName "app.exe" gives "12-app.exe", and an empty
                // exeName gives "12-" followed by regKey; a null uid concatenates as an empty
                // string.
                key = uid + "-" + (exeName.IsNullOrEmpty() ? regKey : exeName);
                name = regKey ?? group.Name;
                displayName  = !group.Name.IsNullOrEmpty() && name != group.Name ?
                             group.Name :
                             null;
                // The process-id entry is dropped from the stored values only when an exe name is
                // present.
                if (exeName != null)
                {
                    values = values.Where(x => x.Key != "mic-process-id").ToArray();
                }
            }
            else if (timelineType == ChangeLogSchemas.Document)
            {
                // Document groups use the process-id entry as key, or an empty string when it is
                // missing, and take the name from a text-data DisplayName entry before falling
                // back to Name.
                var uid = (string)values.SingleOrDefault(x => x.Key == "mic-process-id").Value;

                key = uid ?? String.Empty;

                name = (string)values.SingleOrDefault(x => x.Key == SchemaColumns.Group.DisplayName).Value ?? group.Name;

                displayName = !group.Name.IsNullOrEmpty()
                              && name != group.Name ?
                              group.Name :
                              null;
            }
            else
            {
                key = name = group.Name;

                displayName = null;
            }

            // DisplayName is always removed here so that CreateGroup can append its own derived
            // DisplayName without producing a duplicate column.
            values = values.Where(x =>
                x.Key != SchemaColumns.Group.DisplayName).ToArray();
        }
    }
}

/// <summary>
/// Plain holder pairing a Primary string with a Secondary string.
/// </summary>
internal class StringPair
{
    public string Primary { get; set; }
    public string Secondary { get; set; }
}
