/*
 * Pairs a schema id and key with a fixed map from entity types to their key column; every schema
 * shares that one map.
 */
using System.Collections.Generic;

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    /// <summary>The entities of a kind of timeline's change log; its key is the name of the timeline type.</summary>
    public class ChangeLogSchema
    {
        /// <summary>
        /// Folder, Group and GroupList entities are known by a key column; Activity has none, so
        /// its KeyName is null.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, EntitySchema> DefaultEntities = new Dictionary<string, EntitySchema>
        {
            { EntityTypes.Folder, new EntitySchema(SchemaColumns.Folder.Id) },
            { EntityTypes.Group, new EntitySchema(SchemaColumns.Group.Key) },
            { EntityTypes.GroupList, new EntitySchema(SchemaColumns.GroupList.GroupIds) },
            { EntityTypes.Activity, new EntitySchema(null) }
        };

        public ChangeLogSchema(int id, string key)
        {
            Id = id;
            Key = key;
        }

        public int Id { get; }

        public string Key { get; }

        public IReadOnlyDictionary<string, EntitySchema> Entities => DefaultEntities;

        /// <summary>
        /// Lets a schema stand where a string is wanted, giving its Key; converting a null schema
        /// throws.
        /// </summary>
        public static implicit operator string(ChangeLogSchema schema) => schema.Key;
    }
}
