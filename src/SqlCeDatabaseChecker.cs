using System.Data.SqlServerCe;
using System.Threading;
using Oblatix.ManicTime.Shared.Database;

/// <summary>
/// Connection strings for the source database, in the form the reader builds them.
/// </summary>
internal static class SqlCeConnectionStrings
{
    public static string Create(string databasePath, string databasePassword)
    {
        return $@"Data Source=""{databasePath}"";Encrypt Database = TRUE;" +
               (!string.IsNullOrEmpty(databasePassword) ? $@"Password = ""{databasePassword.Replace("\"", "\"\"")}"";" : string.Empty);
    }
}

/// <summary>
/// Opens the source database and reads its timelines: throws when the file is missing, is not a
/// database or holds no timeline table.
/// </summary>
internal static class SqlCeDatabaseChecker
{
    public static void Check(string connectionString, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using (var connection = new SqlCeConnection(connectionString))
        {
            connection.Open();
            connection.ExecuteScalar<int>("select count(*) from Timelines");
        }
    }
}
