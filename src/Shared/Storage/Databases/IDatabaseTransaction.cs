using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Databases
{
    /// <summary>
    /// One database transaction. Disposing it without Commit rolls every change back.
    /// </summary>
    public interface IDatabaseTransaction : IDisposable
    {
        void Commit();

        /// <summary>
        /// Returns the number of rows the statement changed.
        /// </summary>
        Task<int> ExecuteNonQueryAsync(string sql, IEnumerable<DbQueryParameter> parameters, CancellationToken cancellationToken);

        Task<DbRow[]> SelectRowsAsync(string sql, IEnumerable<DbQueryParameter> parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Inserts each row's values, in column order, into the table.
        /// </summary>
        Task InsertRows(string table, IEnumerable<DbRow> rows, CancellationToken cancellationToken);
    }
}
