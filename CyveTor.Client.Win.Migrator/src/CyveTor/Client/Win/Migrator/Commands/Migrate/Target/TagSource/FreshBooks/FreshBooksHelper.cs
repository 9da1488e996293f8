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
            var json = (SourceFreshBooksTagSourceSettings)JsonConvert.DeserializeObject(document.SerializedSettings, typeof(SourceFreshBooksTagSourceSettings));
            var documents = sourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments(cancellationToken);
            var echSettings = new FreshBooksTagSourceSettings
            {
                FreshBooksOAuthCredentials = json.FreshBooksOAuthCredentials,
                ProjectModelItems = json.ProjectModelItems,
                LastWorkUpdateFrom = json.LastWorkUpdateFrom,
                LastWorkUpdateTo = json.LastWorkUpdateTo,
                EnableRounding = json.EnableRounding,
                NeverRoundToZero = json.NeverRoundToZero,
                RoundingPrecisionInMinutes = json.RoundingPrecisionInMinutes,
                RoundingOption = json.RoundingOption,
                GroupByOption = json.GroupByOption,
                Documents = documents.Select(im => new FreshBooksDailyTimeEntryPerProjectDocument
                {
                    Index = im.TimelineObjectKey,
                    PluginOwnedTimeEntryIds = im.PluginOwnedTimeEntryIds
                }).ToArray()
            };
            document.SerializedSettings = JsonConvert.SerializeObject(echSettings, new JsonSerializerSettings());
            return document;
        }
    }
}
