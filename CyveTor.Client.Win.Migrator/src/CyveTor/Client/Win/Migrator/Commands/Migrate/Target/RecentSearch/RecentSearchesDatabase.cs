/*
 * Stores RecentSearches in a DocumentDatabase. The constructor registers the document type, so
 * this class must be built before SaveAsync is used.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
	using System.Threading.Tasks;
	using global::Shared.Storage.DocumentDb;

	public class RecentSearchesDatabase
	{
		readonly DocumentDatabase documentDatabase;

		public RecentSearchesDatabase(DocumentDatabase documentDatabase)
		{
			this.documentDatabase = documentDatabase;
			this.documentDatabase.Configure(DocumentConfiguration.Create<RecentSearches>());
		}

		public async Task SaveAsync(RecentSearches recentSearches, System.Threading.CancellationToken cancellationToken)
		{
			// ConfigureAwait(false) means the code after the await does not need to run on the
			// caller's context.
			await this.documentDatabase.CreateAsync(recentSearches, cancellationToken).ConfigureAwait(false);
		}
	}
}
