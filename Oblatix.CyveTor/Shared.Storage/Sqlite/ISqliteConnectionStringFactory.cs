/*
 * Builds the connection string for one SQLite database file.
 */
namespace Shared.Storage.Sqlite
{
    public interface ISqliteConnectionStringFactory
    {
        string Create(string databasePath, string password, bool createIfMissing);
    }
}
