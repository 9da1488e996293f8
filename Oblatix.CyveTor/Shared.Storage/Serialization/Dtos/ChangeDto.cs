using System.Collections.Generic;
using System.Linq;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Serialization.Dtos
{
    /// <summary>A change as it is written: its entity's type and id, its sort key and the entity's values.</summary>
    public class ChangeDto
    {
        public string EntityType { get; set; }

        public int Id { get; set; }

        public RandomSequence SortKey { get; set; }

        public Dictionary<string, object> Values { get; set; }

        public static ChangeDto CreateFrom(Change change)
        {
            return new ChangeDto
            {
                EntityType = change.EntityType,
                Id = change.Id,
                SortKey = change.SortKey,
                Values = change.Values.ToDictionary(v => v.Key, v => v.Value)
            };
        }
    }
}
