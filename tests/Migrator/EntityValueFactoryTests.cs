/*
 * Checks how the migrator's EntityValueFactory turns source folders, groups, group lists and
 * activities into change-log column values. It also checks how text data becomes name-value pairs,
 * with related activity ids remapped. Each test builds source objects directly and reads the
 * results by schema column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace CyveTor.Tests.Migrator
{
    public class EntityValueFactoryTests
    {
        [Fact]
        public void FolderOfTheDocumentTimelineKeepsItsKeyAndShowsItsPath()
        {
            // A two-level path, so the full path and its last part differ.
            var folder = new SourceFolder(11, "clients", null, FolderStructure_v4.ParsePath(@"Work\Clients"));

            var document = EntityValueFactory.CreateFolder(ChangeLogSchemas.Document, folder);
            var other = EntityValueFactory.CreateFolder(ChangeLogSchemas.Group, folder);

            // The Document schema keeps the folder's key as id and name, shows the full path as
            // DisplayName and the last path part as UserDisplayName.
            Assert.Equal(("clients", "clients", @"Work\Clients", "Clients"),
                ((string)document[SchemaColumns.Folder.Id], (string)document[SchemaColumns.Folder.Name], (string)document[SchemaColumns.Folder.DisplayName], (string)document[SchemaColumns.Folder.UserDisplayName]));
            // Other schemas use the full path as id and name and leave DisplayName null.
            Assert.Equal((@"Work\Clients", @"Work\Clients", null), ((string)other[SchemaColumns.Folder.Id], (string)other[SchemaColumns.Folder.Name], (string)other[SchemaColumns.Folder.DisplayName]));
        }

        [Fact]
        public void GroupTakesItsNameFromItsKeyAndItsFolderFromTheMigratedFolders()
        {
            var group = new SourceGroup(21, "ACME (away)", 0, null, null, 11, "<d><mic-x>1</mic-x></d>", "CyveTor/ComputerUsage/Away", true, false);

            // Source folder 11 becomes folder 3 in the migrated folders.
            var values = EntityValueFactory.CreateGroup(ChangeLogSchemas.ComputerUsage, group, new Dictionary<int, int> { { 11, 3 } });
            var kept = EntityValueFactory.CreateGroup(ChangeLogSchemas.Group, new SourceGroup(22, "Kept", 0, null, null, null, null, "kept", false, false), new Dictionary<int, int>());

            Assert.Equal("CyveTor/ComputerUsage/Away", values[SchemaColumns.Group.Key]);
            // The token column holds the key's last path segment.
            Assert.Equal("Away", values[SchemaColumns.Group.TokenColumnValue]);
            Assert.Equal("ACME (away)", values[SchemaColumns.Group.DisplayName]);
            Assert.Equal(3, values[SchemaColumns.Group.FolderId]);
            // Each element of the group's text data becomes a column of its own.
            Assert.Equal("1", values["mic-x"]);
            // IsAutoDeletable is null for the computer-usage group and false for the group-schema
            // one.
            Assert.Null(values[SchemaColumns.Group.IsAutoDeletable]);
            Assert.Equal(false, kept[SchemaColumns.Group.IsAutoDeletable]);
            // A group with no folder gets a null folder id.
            Assert.Null(kept[SchemaColumns.Group.FolderId]);
        }

        [Fact]
        public void GroupListNamesTheMigratedGroupsAndActivityWithoutTimeIsLeftOut()
        {
            var values = EntityValueFactory.CreateGroupList(new SourceGroupList(31, false, null, new[] { 21, 22 }), new Dictionary<int, int> { { 21, 5 }, { 22, 6 } });
            var activity = new SourceActivity(41, "a", default, 1, null, 1, "g") { StartLocalTime = DateTime.Today };

            // Source ids 21 and 22 are replaced by 5 and 6, in order.
            Assert.Equal(new[] { 5, 6 }, (int[])values[SchemaColumns.GroupList.GroupIds]);
            Assert.Equal(false, values[SchemaColumns.GroupList.IsDeleted]);
            // An activity with a start but no end time yields null instead of values.
            Assert.Null(EntityValueFactory.CreateActivity(ChangeLogSchemas.Group, activity, new Dictionary<int, string>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>()));
        }

        [Fact]
        public void TextDataGivesItsValuesAndMapsRelatedActivities()
        {
            // The text starts with a byte order mark. Only title and relatedactivity_id are
            // expected to come out.
            const string textData = "\ufeff<data><title>Report</title><empty/><corrupt>x</corrupt><relatedactivity_id>7</relatedactivity_id></data>";

            var mapped = SourceEntityTextDataHelper.GetMappedValuesFromTextData(textData, new Dictionary<int, int> { { 7, 70 } }).ToArray();
            var unknown = SourceEntityTextDataHelper.GetMappedValuesFromTextData(textData, new Dictionary<int, int>()).ToArray();

            // The empty and corrupt elements are absent, and related activity 7 is mapped to 70.
            Assert.Equal(new[] { new KeyValuePair<string, object>("title", "Report"), new KeyValuePair<string, object>("relatedactivity_id", 70) }, mapped);
            // With no mapping for 7, the related activity id is dropped.
            Assert.Equal(new[] { "title" }, unknown.Select(v => v.Key));
            // Null text yields no values.
            Assert.Empty(SourceEntityTextDataHelper.GetMappedValuesFromTextData(null, new Dictionary<int, int>()));
        }
    }
}
