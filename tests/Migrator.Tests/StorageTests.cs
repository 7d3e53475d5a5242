/*
 * Each test instance gets its own temporary SQLite file, set as the connection string in in-memory
 * settings. The constructor builds the database provider from those settings and runs
 * DatabaseInitializationService to create the schema. It then wraps the provider in a document
 * database that uses a SQLite sequence. Tests write through the provider's transactions, and
 * Select reads the results back in a fresh transaction. Dispose deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Mono.Data.Sqlite;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DatabaseInitialization;
using Shared.Storage.DocumentDb;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.Sequences;
using Xunit;

// The target storage: a database from the connection-string setting, given its schema.
public class StorageTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits without dashes, so each test instance gets a separate
    /// file.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N") + ".db");
    private readonly SqliteDatabaseProvider provider;
    private readonly SqlDocumentDatabase documents;

    public StorageTests()
    {
        var settings = new DynamicSettings().Set(As.ConnectionString, new SqliteConnectionStringFactory().Create(path, "", true));
        provider = new SqliteDatabaseProvider(new GlobalAppSettings(new MemorySettingsSource(settings)));
        // The constructor cannot await, so it blocks until the schema exists, which every test
        // needs before it reads or writes tables.
        new DatabaseInitializationService(provider).StartAsync(CancellationToken.None).GetAwaiter().GetResult();
        documents = new SqlDocumentDatabase(provider, new SqliteSequence());
    }

    public void Dispose() => File.Delete(path);

    /// <summary>
    /// Returns each row's Values. The transaction is only read from and is disposed without a
    /// commit.
    /// </summary>
    private async Task<object[][]> Select(string sql)
    {
        using (var transaction = await provider.BeginTransactionAsync(CancellationToken.None))
            return (await transaction.SelectRowsAsync(sql, new DbQueryParameter[0], CancellationToken.None)).Select(row => row.Values).ToArray();
    }

    [Fact]
    public async Task TransactionNotCommittedIsRolledBack()
    {
        var core = new TargetCoreDatabase(documents, new SqlTimelineDatabaseProvider());
        // The transaction is disposed without Commit, so the sequence write must be discarded and
        // the new transaction in Select sees an empty table.
        using (var transaction = await provider.BeginTransactionAsync(CancellationToken.None))
            await core.SetSequenceAsync(transaction, "a", 5, CancellationToken.None);

        Assert.Empty(await Select("SELECT * FROM Sequences"));
    }

    [Fact]
    public async Task SetSequenceInsertsThenUpdates()
    {
        var core = new TargetCoreDatabase(documents, new SqlTimelineDatabaseProvider());
        using (var transaction = await provider.BeginTransactionAsync(CancellationToken.None))
        {
            await core.SetSequenceAsync(transaction, "a", 5, CancellationToken.None);
            // A second call with the same name must update the existing row, since Single below
            // fails on two rows; SQLite returns the integer as the long 7L.
            await core.SetSequenceAsync(transaction, "a", 7, CancellationToken.None);
            transaction.Commit();
        }

        var row = Assert.Single(await Select(@"SELECT Name, ""Last"" FROM Sequences"));
        Assert.Equal(new object[] { "a", 7L }, row);
    }

    [Fact]
    public async Task CreateNumbersDocumentsAndRejectsADuplicateUniqueIndex()
    {
        var statistics = new StatisticsDatabase(documents);

        var first = await statistics.SaveAsync(new StatisticsGroupDto("a", 0, 0, null, null, null), CancellationToken.None);
        var second = await statistics.SaveAsync(new StatisticsGroupDto("b", 0, 0, null, null, null), CancellationToken.None);
        // A third save reusing the name "a" breaks the unique index and surfaces as a
        // SqliteException.
        await Assert.ThrowsAsync<SqliteException>(() => statistics.SaveAsync(new StatisticsGroupDto("a", 0, 0, null, null, null), CancellationToken.None));

        Assert.Equal(new[] { 1, 2 }, new[] { first.StatisticsGroupId, second.StatisticsGroupId });
        // The two saves got ids 1 and 2, and the failed save added no third document.
        Assert.Equal(2, (await Select("SELECT * FROM Documents")).Length);
    }
}
