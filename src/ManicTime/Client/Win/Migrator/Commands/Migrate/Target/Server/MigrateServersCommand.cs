using System;
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server
{
    internal static class MigrateServersCommand
    {
        /// <summary>
        /// Builds the settings of every source server under the target id that the migration info
        /// maps it to; the primary server is the current one. Passwords are protected again.
        /// Returns the import time (seconds since 1970, UTC) and the servers.
        /// </summary>
        public static Tuple<int?, SettingsServerDto[]> Setup(SourceDatabaseReader sourceReader, MigrationLogic migrationLogic, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            var servers = sourceReader.ReadServers(cancellationToken)
                .Select(server => new SettingsServerDto
                {
                    ServerId = migrationInfo.SourceServerIdToTargetServerIdMap[server.ServerId],
                    Url = server.Url,
                    Username = server.Username,
                    Password = string.IsNullOrEmpty(server.Password) ? server.Password : migrationLogic.Protect(server.Password),
                    SyncTagsFromServer = server.SyncTagsFromServer,
                    ApproveServerTagsType = server.ApproveServerTagsType,
                    Current = server.ServerId == migrationInfo.PrimarySourceServerId
                })
                .ToArray();

            var importedDateTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return Tuple.Create<int?, SettingsServerDto[]>(importedDateTime, servers);
        }
    }
}
