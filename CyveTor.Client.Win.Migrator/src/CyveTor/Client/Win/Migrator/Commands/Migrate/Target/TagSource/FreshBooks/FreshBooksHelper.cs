/*
 * Rewrites a FreshBooks tag source instance document into the target settings format. It
 * deserializes the old settings JSON, copies each setting field across unchanged, and attaches the
 * daily time entry per project documents read from the source database. It then serializes the new
 * settings back into the same document.
 */
using System.Linq;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public static class FreshBooksHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument(SourceTagSourceInstanceDocument document, SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
        {
            var sourceSettings = (SourceFreshBooksTagSourceSettings)JsonConvert.DeserializeObject(document.SerializedSettings, typeof(SourceFreshBooksTagSourceSettings));
            // The shown call takes only the cancellation token, so the documents are not selected
            // by this instance document.
            var documents = sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken);
            // Each source entry's TimelineObjectKey becomes the target Index, and its
            // PluginOwnedTimeEntryIds are copied as they are.
            var settings = new FreshBooksTagSourceSettings
            {
                FreshBooksOAuthCredentials = sourceSettings.FreshBooksOAuthCredentials,
                ProjectModelItems = sourceSettings.ProjectModelItems,
                LastWorkUpdateFrom = sourceSettings.LastWorkUpdateFrom,
                LastWorkUpdateTo = sourceSettings.LastWorkUpdateTo,
                EnableRounding = sourceSettings.EnableRounding,
                NeverRoundToZero = sourceSettings.NeverRoundToZero,
                RoundingPrecisionInMinutes = sourceSettings.RoundingPrecisionInMinutes,
                RoundingOption = sourceSettings.RoundingOption,
                GroupByOption = sourceSettings.GroupByOption,
                Documents = documents.Select(entry => new FreshBooksDailyTimeEntryPerProjectDocument
                {
                    Index = entry.TimelineObjectKey,
                    PluginOwnedTimeEntryIds = entry.PluginOwnedTimeEntryIds
                }).ToArray()
            };
            // The document passed in is changed in place and also returned, so the caller's
            // instance holds the new JSON.
            document.SerializedSettings = JsonConvert.SerializeObject(settings, new JsonSerializerSettings());
            return document;
        }
    }
}
