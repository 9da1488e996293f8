/*
 * Stores QuickBooksSettings through the document database under the default configuration, which
 * is registered as soon as an instance is constructed.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.QuickBooksSettings
{
    public class QuickBooksSettingsDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public QuickBooksSettingsDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            // The default configuration uses the collection "QuickBooksSettings" and defines no id
            // and no indexes.
            _documentDatabase.Configure(DocumentConfiguration.Create<QuickBooksSettings>());
        }

        public Task<QuickBooksSettings> Save(QuickBooksSettings settings, CancellationToken cancellationToken)
        {
            // Because no id is configured, every call takes the next number and adds a new row
            // rather than replacing an earlier one.
            return _documentDatabase.CreateAsync(settings, cancellationToken);
        }
    }
}
