/*
 * Stores typed documents as JSON rows in SQLite, following the per-type configuration that the
 * base class keeps. Create draws an id when needed, inserts the row and writes the unique index
 * values. Update finds the row by type and key, rewrites its JSON and replaces its index values.
 * Get reads rows back by type and optional keys. Each path builds DocumentMetadata from the stored
 * tick counts and passes the document through the configuration's Result before returning it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// Keeps documents in the Documents table, one row per type and key, ids numbered per type by
    /// the sequence "Documents.&lt;type&gt;". Unique index values go to DocumentIndexes.
    /// </summary>
    public class SqlDocumentDatabase : DocumentDatabase
    {
        /// <summary>
        /// Built from the shared settings, so the documents written here and those parsed back in
        /// GetAsync use the same rules.
        /// </summary>
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(JsonSerialization.DefaultSettings);
        private readonly ISqliteDatabaseProvider databaseProvider;
        private readonly SqliteSequence sequence;

        public SqlDocumentDatabase(ISqliteDatabaseProvider databaseProvider, SqliteSequence sequence)
        {
            this.databaseProvider = databaseProvider;
            this.sequence = sequence;
        }

        public override async Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            // The short type name, without namespace, is the value stored in every Type column and
            // used in the sequence name.
            var type = typeof(T).Name;
            // A document that already holds an id keeps it; an id of 0 is drawn from the sequence.
            var id = configuration.IdProperty == null ? 0 : Convert.ToInt32(configuration.IdProperty.GetValue(document));
            if (id == 0)
            {
                // For example, the first create of a type without an id property gets 1 from the
                // sequence "Documents.<type>" and the next create gets 2. The id is then written
                // back when the property is settable.
                id = await sequence.NextAsync(transaction, "Documents." + type, cancellationToken).ConfigureAwait(false);
            }
            if (configuration.IdProperty != null && configuration.IdProperty.CanWrite)
            {
                configuration.IdProperty.SetValue(document, id);
            }
            // Without a KeyBy function the key is the id as invariant text, so id 12 gives key
            // "12".
            var key = configuration.Key == null ? id.ToString(CultureInfo.InvariantCulture) : configuration.Key(document);
            // The same instant, as ticks, is stored as both the created and the updated time.
            var now = DateTime.UtcNow;
            await transaction.ExecuteNonQueryAsync(
                "INSERT INTO Documents (Type, Id, [Key], Value, CreatedUtc, UpdatedUtc) VALUES (@Type, @Id, @Key, @Value, @Now, @Now)",
                new[]
                {
                    DbQueryParameter.Create("Type", type), DbQueryParameter.Create("Id", id), DbQueryParameter.Create("Key", key),
                    DbQueryParameter.Create("Value", ToJson(configuration, document, id)), DbQueryParameter.Create("Now", now.Ticks)
                },
                cancellationToken).ConfigureAwait(false);
            // Index rows go into the same transaction. If a duplicate unique value makes the
            // insert throw, a transaction left uncommitted keeps neither the document row nor its
            // index rows.
            await WriteIndexesAsync(transaction, configuration, type, id, document, cancellationToken).ConfigureAwait(false);
            return configuration.Result(document, CreateMetadata(id, key, now.Ticks, now.Ticks));
        }

        public override async Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var type = typeof(T).Name;
            // The key is found as on create: KeyBy when it is set, otherwise the id property's
            // value as invariant text. The document must therefore carry the key it was stored
            // with.
            var key = configuration.Key == null ? Convert.ToString(configuration.IdProperty.GetValue(document), CultureInfo.InvariantCulture) : configuration.Key(document);
            var rows = await transaction.SelectRowsAsync(
                "SELECT Id, CreatedUtc FROM Documents WHERE Type = @Type AND [Key] = @Key",
                new[] { DbQueryParameter.Create("Type", type), DbQueryParameter.Create("Key", key) },
                cancellationToken).ConfigureAwait(false);
            if (rows.Length == 0)
            {
                throw new KeyNotFoundException($"No {type} document with key '{key}'.");
            }
            // From here on the stored id is used, not the document's id property. The stored
            // CreatedUtc in the second column is carried into the returned metadata.
            var id = Convert.ToInt32(rows[0].Values[0]);
            var now = DateTime.UtcNow;
            await transaction.ExecuteNonQueryAsync(
                "UPDATE Documents SET Value = @Value, UpdatedUtc = @Now WHERE Type = @Type AND Id = @Id",
                new[]
                {
                    DbQueryParameter.Create("Type", type), DbQueryParameter.Create("Id", id),
                    DbQueryParameter.Create("Value", ToJson(configuration, document, id)), DbQueryParameter.Create("Now", now.Ticks)
                },
                cancellationToken).ConfigureAwait(false);
            // The old index values are removed before the new ones are written. Otherwise the
            // document's own unchanged values would clash with the index table's primary key.
            await transaction.ExecuteNonQueryAsync(
                "DELETE FROM DocumentIndexes WHERE Type = @Type AND DocumentId = @Id",
                new[] { DbQueryParameter.Create("Type", type), DbQueryParameter.Create("Id", id) },
                cancellationToken).ConfigureAwait(false);
            await WriteIndexesAsync(transaction, configuration, type, id, document, cancellationToken).ConfigureAwait(false);
            return configuration.Result(document, CreateMetadata(id, key, Convert.ToInt64(rows[0].Values[1]), now.Ticks));
        }

        public async Task<T[]> GetAsync<T>(IDatabaseTransaction transaction, DocumentQuery query, CancellationToken cancellationToken)
        {
            var configuration = GetConfiguration<T>();
            var parameters = new List<DbQueryParameter> { DbQueryParameter.Create("Type", typeof(T).Name) };
            var sql = "SELECT Id, [Key], Value, CreatedUtc, UpdatedUtc FROM Documents WHERE Type = @Type";
            // When Keys is null there is no filter. Otherwise each key gets its own parameter, so
            // keys "a" and "b" add "AND [Key] IN (@Key0, @Key1)".
            if (query.Keys != null)
            {
                parameters.AddRange(query.Keys.Select((key, i) => DbQueryParameter.Create("Key" + i, key)));
                sql += $" AND [Key] IN ({string.Join(", ", query.Keys.Select((key, i) => "@Key" + i))})";
            }
            var rows = await transaction.SelectRowsAsync(sql + " ORDER BY Id", parameters, cancellationToken).ConfigureAwait(false);
            // Column positions follow the SELECT list: 0 is Id, 1 is Key, 2 is the JSON, and 3 and
            // 4 are the created and updated ticks.
            return rows
                .Select(row => configuration.Result(
                    JObject.Parse((string)row.Values[2]).ToObject<T>(Serializer),
                    CreateMetadata(Convert.ToInt32(row.Values[0]), (string)row.Values[1], Convert.ToInt64(row.Values[3]), Convert.ToInt64(row.Values[4]))))
                .ToArray();
        }

        protected override Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return databaseProvider.BeginTransactionAsync(cancellationToken);
        }

        private static string ToJson<T>(DocumentConfiguration<T> configuration, T document, int id)
        {
            var json = JObject.FromObject(document, Serializer);
            if (configuration.IdProperty != null)
            {
                // The id is written into the JSON directly, so the stored JSON holds the id used
                // even when the property could not be set.
                json[configuration.IdProperty.Name] = id;
            }
            foreach (var property in configuration.IgnoredProperties)
            {
                // Ignored properties are removed by their CLR name. They are left out of the
                // stored JSON but are still seen by the index functions and by Result.
                json.Remove(property);
            }
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// A value already held by another document of the type breaks the table's primary key.
        /// </summary>
        private static async Task WriteIndexesAsync<T>(IDatabaseTransaction transaction, DocumentConfiguration<T> configuration, string type, int id, T document, CancellationToken cancellationToken)
        {
            // Each unique index is identified only by its position in the configuration. Its value
            // is stored as JSON text, so the string a is stored with its quotes and the number 5
            // as 5.
            for (var i = 0; i < configuration.UniqueIndexes.Count; i++)
            {
                await transaction.ExecuteNonQueryAsync(
                    "INSERT INTO DocumentIndexes (Type, IndexNo, Value, DocumentId) VALUES (@Type, @IndexNo, @Value, @Id)",
                    new[]
                    {
                        DbQueryParameter.Create("Type", type), DbQueryParameter.Create("IndexNo", i),
                        DbQueryParameter.Create("Value", JsonConvert.SerializeObject(configuration.UniqueIndexes[i](document), JsonSerialization.DefaultSettings)), DbQueryParameter.Create("Id", id)
                    },
                    cancellationToken).ConfigureAwait(false);
            }
        }

        private static DocumentMetadata CreateMetadata(int id, string key, long createdTicks, long updatedTicks)
        {
            // The ticks are turned back into DateTimes marked UTC because DateTime.UtcNow supplied
            // them.
            return new DocumentMetadata
            {
                Id = id,
                Key = key,
                Timestamp = updatedTicks.ToString(CultureInfo.InvariantCulture),
                CreationTimeUtc = new DateTime(createdTicks, DateTimeKind.Utc),
                UpdatedUtcTime = new DateTime(updatedTicks, DateTimeKind.Utc)
            };
        }
    }
}
