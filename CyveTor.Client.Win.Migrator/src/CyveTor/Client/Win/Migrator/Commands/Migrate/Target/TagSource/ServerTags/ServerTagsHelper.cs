/*
 * Prepares a server-tag source document for the target. The document is kept only when the
 * ServerId in its settings equals the migration's primary source server. In that case its settings
 * are replaced in place by a snake-case serialization of new ServerTagSourceSettings built from an
 * empty string. Any other document returns null, which callers drop.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags
{
    public static class ServerTagsHelper
    {
        public static SourceTagSourceInstanceDocument MigrateDocument(SourceTagSourceInstanceDocument document, MigrationInfo migrationInfo)
        {
            var settings = (SourceServerTagSourceSettings)JsonConvert.DeserializeObject(document.SerializedSettings, typeof(SourceServerTagSourceSettings));
            ServerTagSourceSettings targetSettings;
            if (migrationInfo.PrimarySourceServerId == settings.ServerId)
            {
                targetSettings = new ServerTagSourceSettings(string.Empty);
            }
            else
            {
                return null;
            }

            document.SerializedSettings = targetSettings.ConvertToJson(AppJsonConvenrtSettings.SnakeCaseSettings);

            return document;
        }
    }
}
