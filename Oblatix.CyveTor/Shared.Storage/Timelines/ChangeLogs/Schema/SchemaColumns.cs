/*
 * Constant column names for each entity type's values, used as the names inside EntityValues; some
 * also serve as key columns in ChangeLogSchema.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    /// <summary>The names of the entities' values in a change log.</summary>
    public static class SchemaColumns
    {
        public static class Folder
        {
            /// <summary>
            /// Key column of Folder entities in ChangeLogSchema.
            /// </summary>
            public const string Id = "id";
            public const string Name = "name";
            /// <summary>
            /// Folder and Group use the same strings for their display-name columns; each entity's
            /// values are kept apart, so the names do not clash.
            /// </summary>
            public const string UserDisplayName = "user-display-name";
            public const string DisplayName = "display-name";
        }

        public static class Group
        {
            /// <summary>
            /// Key column of Group entities in ChangeLogSchema.
            /// </summary>
            public const string Key = "key";
            public const string HashCode = "hash-code";
            public const string UserDisplayName = "user-display-name";
            public const string DisplayName = "display-name";
            public const string SourceDisplayName = "source-display-name";
            public const string DisplaySource = "display-source";
            public const string FolderId = "folder-id";
            public const string TokenColumnValue = "token";
            public const string IsAutoDeletable = "is-auto-deletable";
        }

        public static class GroupList
        {
            public const string ParentGroupListId = "parent-group-list-id";
            /// <summary>
            /// Key column of GroupList entities in ChangeLogSchema.
            /// </summary>
            public const string GroupIds = "group-ids";
            public const string IsDeleted = "is-deleted";
        }

        /// <summary>
        /// Activity entities have no key column in ChangeLogSchema, so none of these names
        /// identifies an activity.
        /// </summary>
        public static class Activity
        {
            public const string Title = "title";
            public const string GroupId = "group-id";
            public const string GroupListId = "group-list-id";
            public const string IsActive = "is-active";
            public const string TimeInterval = "time-interval";
        }
    }
}
