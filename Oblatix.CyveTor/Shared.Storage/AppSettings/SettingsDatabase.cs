/*
 * Stores DynamicSettings through the document database, which the constructor configures for that
 * type before any save. Save always goes through CreateAsync and returns what the database gives
 * back.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.AppSettings
{
    public class SettingsDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public SettingsDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            _documentDatabase.Configure(DocumentConfiguration.Create<DynamicSettings>());
        }

        public Task<DynamicSettings> Save(DynamicSettings settings, CancellationToken cancellationToken)
        {
            return _documentDatabase.CreateAsync(settings, cancellationToken);
        }
    }
}
