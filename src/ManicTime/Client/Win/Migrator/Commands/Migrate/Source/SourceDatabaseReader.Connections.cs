using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// The connection names the reader's pieces use; each opens a new connection on the source.
    /// </summary>
    public partial class SourceDatabaseReader
    {
        private SqlCeConnection GetConnection(CancellationToken cancellationToken)
        {
            return OpenConnection(cancellationToken);
        }

        private SqlCeConnection CreateConnection(CancellationToken cancellationToken)
        {
            return OpenConnection(cancellationToken);
        }

        private SqlCeConnection CreateDatabaseConnection(CancellationToken cancellationToken)
        {
            return OpenConnection(cancellationToken);
        }

        private SqlCeConnection OpenReadConnection(CancellationToken cancellationToken)
        {
            return OpenConnection(cancellationToken);
        }

        private static JsonSerializerSettings GetJsonSerializerSettings()
        {
            return JsonSettingsProvider.GetSettings();
        }

        /// <summary>
        /// An integer setting kept in StateVariables under its key; null when the key is absent.
        /// </summary>
        public int? GetIntSetting(string key, CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                return connection.ExecuteScalar<int?>("select Data from StateVariables where Key = @key", new KeyValuePair<string, object>("@key", key));
            }
        }

        /// <summary>
        /// The scope a reader holds while it queries and deserializes.
        /// </summary>
        private static class Scope
        {
            public static IDisposable CreateLifetimeScope()
            {
                return DisposableFactory.Create(nameof(SourceDatabaseReader), null);
            }
        }
    }
}
