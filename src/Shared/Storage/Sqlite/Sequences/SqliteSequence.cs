using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite.Sequences
{
    /// <summary>
    /// Named counters kept in the Sequences table.
    /// </summary>
    public class SqliteSequence
    {
        /// <summary>
        /// Raises the named counter by one, starting it at 1 when missing, and returns the new value.
        /// </summary>
        public async Task<int> NextAsync(IDatabaseTransaction transaction, string name, CancellationToken cancellationToken)
        {
            var parameters = new[] { DbQueryParameter.Create("Name", name) };
            await transaction.ExecuteNonQueryAsync(@"INSERT INTO Sequences (Name, ""Last"") VALUES (@Name, 1) ON CONFLICT (Name) DO UPDATE SET ""Last"" = ""Last"" + 1", parameters, cancellationToken).ConfigureAwait(false);
            var rows = await transaction.SelectRowsAsync(@"SELECT ""Last"" FROM Sequences WHERE Name = @Name", parameters, cancellationToken).ConfigureAwait(false);
            return Convert.ToInt32(rows[0].Values[0]);
        }
    }
}
