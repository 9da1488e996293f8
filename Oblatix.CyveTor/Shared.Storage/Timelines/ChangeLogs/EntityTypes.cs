/*
 * Names of the entity types a change log holds; the schema's entity map is keyed by these names.
 */
namespace Shared.Storage.Timelines.ChangeLogs
{
    public static class EntityTypes
    {
        public const string Folder = "Folder";
        public const string Group = "Group";
        public const string GroupList = "GroupList";
        public const string Activity = "Activity";
    }
}
