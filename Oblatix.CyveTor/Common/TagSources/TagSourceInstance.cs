/*
 * One saved tag source instance, immutable apart from its id and provider, which TagSourceService
 * sets. It is written to JSON and read back through its constructor; the provider is left out and
 * found again by ServiceProviderId.
 */
using System;
using Newtonsoft.Json;

namespace Oblatix.CyveTor.Common.TagSources
{
    /// <summary>
    /// A configured use of a tag source (one server, the local tag timeline, ...), as the <see cref="TagSourceService"/> keeps it.
    /// </summary>
    public class TagSourceInstance
    {
        public TagSourceInstance(int id, TagSourceProvider tagSource, string name, string[] startingTags, bool isApprovedTagSource, ITagSourceSettings settings,
            DateTime? lastSuccessUpdateTime, DateTime? lastUpdateTime, string lastUpdateError, DateTime updatedUtcTime, string timestamp)
        {
            Id = id;
            TagSource = tagSource;
            // The id is derived from the provider, so a null provider gives a null id. When read
            // from JSON the provider is null here, and the property setter below restores the
            // saved id.
            ServiceProviderId = tagSource?.ServiceInfo.Id;
            Name = name;
            StartingTags = startingTags;
            IsApprovedTagSource = isApprovedTagSource;
            Settings = settings;
            LastSuccessUpdateTime = lastSuccessUpdateTime;
            LastUpdateTime = lastUpdateTime;
            LastUpdateError = lastUpdateError;
            UpdatedUtcTime = updatedUtcTime;
            Timestamp = timestamp;
        }

        public int Id { get; internal set; }

        /// <summary>The tag source of the instance; null when no loaded plug-in provides it.</summary>
        [JsonIgnore]
        public TagSourceProvider TagSource { get; internal set; }

        /// <summary>
        /// Lets Json.NET set the id through the private setter, as it is not a constructor
        /// parameter.
        /// </summary>
        [JsonProperty]
        public string ServiceProviderId { get; private set; }

        public string Name { get; }

        public string[] StartingTags { get; }

        public bool IsApprovedTagSource { get; }

        public ITagSourceSettings Settings { get; }

        public DateTime? LastSuccessUpdateTime { get; }

        public DateTime? LastUpdateTime { get; }

        public string LastUpdateError { get; }

        public DateTime UpdatedUtcTime { get; }

        public string Timestamp { get; }

        /// <summary>
        /// Id 0 marks the instance as new, so SaveTagSourceInstance gives it the next free id; it
        /// has no update history and no source timestamp yet.
        /// </summary>
        public static TagSourceInstance CreateNew(TagSourceProvider tagSource, string name, string[] startingTags, bool isApprovedTagSource, ITagSourceSettings settings)
        {
            return new TagSourceInstance(0, tagSource, name, startingTags, isApprovedTagSource, settings, null, null, null, DateTime.UtcNow, null);
        }
    }
}
