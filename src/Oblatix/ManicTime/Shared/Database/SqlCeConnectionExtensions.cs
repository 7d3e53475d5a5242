using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace Oblatix.ManicTime.Shared.Database
{
    /// <summary>
    /// Query helpers on a source connection. Values are always passed as parameters.
    /// </summary>
    public static class SqlCeConnectionExtensions
    {
        /// <summary>
        /// Reads every row of the query into a <see cref="DatabaseRow"/> before returning.
        /// </summary>
        public static IEnumerable<DatabaseRow> ExecuteReader(this SqlCeConnection connection, string sql)
        {
            var rows = new List<DatabaseRow>();
            using (var reader = connection.ExecuteReader(sql, Array.Empty<KeyValuePair<string, object>>()))
            {
                while (reader.Read())
                    rows.Add(new DatabaseRow(reader));
            }

            return rows;
        }

        public static DbDataReader ExecuteReader(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            return CreateCommand(connection, sql, parameters).ExecuteReader();
        }

        /// <summary>
        /// The first column of the first row, converted to T; default(T) when there is no row or
        /// the value is NULL.
        /// </summary>
        public static T ExecuteScalar<T>(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var command = CreateCommand(connection, sql, parameters))
                return DatabaseRow.ConvertValue<T>(command.ExecuteScalar());
        }

        internal static DbCommand CreateCommand(SqlCeConnection connection, string sql, KeyValuePair<string, object>[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters)
            {
                var dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key;
                dbParameter.Value = parameter.Value ?? DBNull.Value;
                command.Parameters.Add(dbParameter);
            }

            return command;
        }
    }
}
