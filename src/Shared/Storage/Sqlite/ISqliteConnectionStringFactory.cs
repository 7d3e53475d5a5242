/*
 * Builds a SQLite connection string from a file path and options.
 */
namespace Shared.Storage.Sqlite
{
    public interface ISqliteConnectionStringFactory
    {
        string Create(string path, string password, bool createIfMissing);
    }
}
