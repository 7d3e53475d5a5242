using System.Collections.Generic;
using System.Data.SqlServerCe;
using Oblatix.ManicTime.Shared.Database;

/// <summary>
/// Row-by-row queries on a source connection: each row comes back as its column values in
/// select-list order (NULL as null). The rows stream while the caller enumerates.
/// </summary>
internal static class SqlCeQueryExtensions
{
    public static IEnumerable<object[]> Query(this SqlCeConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
    {
        using (var reader = connection.ExecuteReader(sql, parameters))
        {
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (var i = 0; i < row.Length; i++)
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                yield return row;
            }
        }
    }

    public static IEnumerable<object[]> QueryReader(this SqlCeConnection connection, string sql)
    {
        return connection.Query(sql);
    }

    public static IEnumerable<object[]> ExecuteQuery(this SqlCeConnection connection, string sql)
    {
        return connection.Query(sql);
    }

    public static IEnumerable<object[]> ExecuteEnumerable(this SqlCeConnection connection, string sql)
    {
        return connection.Query(sql);
    }
}
