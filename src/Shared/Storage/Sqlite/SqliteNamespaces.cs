// Namespaces of the SQLite query helpers that the source readers import; the readers use none of
// their types, so they are declared empty.
namespace Shared.Storage.Sqlite.CommonTypes.Columns
{
}

namespace Shared.Storage.Sqlite.Linq
{
}

namespace Shared.Storage.Sqlite.Tables.Columns
{
}

namespace Shared.Storage.Sqlite.Tables.Queries.SelectQuery.Data
{
}
