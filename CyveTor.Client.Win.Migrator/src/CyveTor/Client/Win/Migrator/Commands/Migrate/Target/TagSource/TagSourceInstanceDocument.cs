/*
 * Carries one target tag-source instance: its id, provider, name, starting tags, approval flag,
 * free-form settings, update time and timestamp. TagSourceInstanceId, UpdatedUtcTime and Timestamp
 * are read-only. Only the full constructor sets them, so the parameterless constructor leaves them
 * at default values. The other properties remain settable after construction.
 */
using Newtonsoft.Json;
using System;
using System.Dynamic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDocument
    {
        private readonly int tagSourceInstanceId;
        private string serviceProviderId;
        private string name;
        private string[] startingTags;
        private bool isApprovedTagSource;
        /// <summary>
        /// Held as an ExpandoObject, so settings of any provider's shape fit without a typed class.
        /// </summary>
        private ExpandoObject settings;

        public TagSourceInstanceDocument() { }

        public TagSourceInstanceDocument(
            int tagSourceInstanceId,
            string serviceProviderId,
            string name,
            string[] startingTags,
            bool isApprovedTagSource,
            ExpandoObject settings,
            DateTime updatedUtcTime,
            string timestamp)
        {
            this.tagSourceInstanceId = tagSourceInstanceId;
            this.ServiceProviderId = serviceProviderId;
            this.Name = name;
            this.StartingTags = startingTags;
            this.IsApprovedTagSource = isApprovedTagSource;
            this.Settings = settings;
            this.UpdatedUtcTime = updatedUtcTime;
            this.Timestamp = timestamp;
        }

        public int TagSourceInstanceId => tagSourceInstanceId;

        public string ServiceProviderId { get => serviceProviderId; set => serviceProviderId = value; }

        public string Name { get => name; set => name = value; }

        public string[] StartingTags { get => startingTags; set => startingTags = value; }

        public bool IsApprovedTagSource { get => isApprovedTagSource; set => isApprovedTagSource = value; }

        public ExpandoObject Settings { get => settings; set => settings = value; }

        public DateTime UpdatedUtcTime { get; }

        public string Timestamp { get; }
    }
}
