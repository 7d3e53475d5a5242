// The core database's SQLite types: the migration needs none of them beyond the namespace its
// files import.
namespace ManicTime.Shared.Storage.Databases.Sqlite.Core
{
}
