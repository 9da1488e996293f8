/*
 * Defines the known change log schemas with distinct ids and keys, and lists all of them for
 * lookup by key.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public static class ChangeLogSchemas
    {
        public static readonly ChangeLogSchema Application = new ChangeLogSchema(1, "CyveTor/Applications");
        public static readonly ChangeLogSchema ComputerUsage = new ChangeLogSchema(2, "CyveTor/ComputerUsage");
        public static readonly ChangeLogSchema Document = new ChangeLogSchema(3, "CyveTor/Documents");
        public static readonly ChangeLogSchema Tag = new ChangeLogSchema(4, "CyveTor/Tags");
        public static readonly ChangeLogSchema Group = new ChangeLogSchema(5, "CyveTor/Generic/Group");
        public static readonly ChangeLogSchema GroupList = new ChangeLogSchema(6, "CyveTor/Generic/GroupList");

        /// <summary>
        /// TimelineService searches this array by exact key; since the keys are distinct, the order
        /// here does not change which schema is found.
        /// </summary>
        public static readonly ChangeLogSchema[] All = { Application, ComputerUsage, Document, Tag, Group, GroupList };
    }
}
