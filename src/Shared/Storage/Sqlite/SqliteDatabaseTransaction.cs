/*
 * Wraps one open SQLite connection and a transaction begun on it, and runs SQL through commands
 * bound to both. Every method runs synchronously and returns an already completed task. Each
 * statement is built by CreateCommand, which checks the cancellation token first, so a
 * cancellation takes effect only between statements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
    /// <summary>
    /// A transaction that owns its connection; disposing it rolls back unless committed and closes
    /// the connection.
    /// </summary>
    public class SqliteDatabaseTransaction : IDatabaseTransaction
    {
        private readonly SqliteConnection connection;
        private readonly SqliteTransaction transaction;

        public SqliteDatabaseTransaction(SqliteConnection connection)
        {
            this.connection = connection;
            // The transaction begins as the object is built, so the connection must already be
            // open.
            transaction = connection.BeginTransaction();
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public Task<int> ExecuteNonQueryAsync(string sql, IEnumerable<DbQueryParameter> parameters, CancellationToken cancellationToken)
        {
            using (var command = CreateCommand(sql, parameters, cancellationToken))
            {
                return Task.FromResult(command.ExecuteNonQuery());
            }
        }

        public Task<DbRow[]> SelectRowsAsync(string sql, IEnumerable<DbQueryParameter> parameters, CancellationToken cancellationToken)
        {
            var rows = new List<DbRow>();
            using (var command = CreateCommand(sql, parameters, cancellationToken))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Each row keeps the reader's column order, so callers read values by their
                    // position in the SELECT list.
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(new DbRow(values));
                }
            }
            return Task.FromResult(rows.ToArray());
        }

        public async Task InsertRows(string table, IEnumerable<DbRow> rows, CancellationToken cancellationToken)
        {
            foreach (var row in rows)
            {
                // Parameters are named p0, p1 and so on, one per value. A two-value row gives
                // "INSERT INTO t VALUES (@p0, @p1)", so the values must follow the table's column
                // order.
                var names = row.Values.Select((value, i) => "p" + i).ToArray();
                var sql = $"INSERT INTO {table} VALUES ({string.Join(", ", names.Select(n => "@" + n))})";
                await ExecuteNonQueryAsync(sql, names.Select((n, i) => DbQueryParameter.Create(n, row.Values[i])), cancellationToken).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            // The transaction is disposed first, while its connection is still open.
            transaction.Dispose();
            connection.Dispose();
        }

        private SqliteCommand CreateCommand(string sql, IEnumerable<DbQueryParameter> parameters, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var command = new SqliteCommand(sql, connection, transaction);
            foreach (var parameter in parameters)
            {
                // DbQueryParameter names carry no @ prefix; it is added here to match the @Name
                // placeholders in the SQL.
                command.Parameters.Add(new SqliteParameter("@" + parameter.Name, parameter.Value));
            }
            return command;
        }
    }
}
