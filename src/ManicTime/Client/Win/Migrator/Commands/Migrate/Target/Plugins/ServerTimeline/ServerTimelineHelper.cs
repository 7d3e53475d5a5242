/*
 * Checks a server timeline's source address and rewrites it as the target schema name joined by a
 * colon to the parent timeline key. Any failed check returns false.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Shared;
using System;
using System.Linq;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline {
    public static class ServerTimelineHelper {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline, out string timelineKey, out string sourceAddress, MigrationInfo migrationInfo) {
            timelineKey = null;
            sourceAddress = sourceTimeline.SourceAddress;
            // Example: "12:abc:x:y" splits into four parts. Id 12 is looked up in
            // TargetSourceSchemasById, and "abc" becomes the timeline key. If no view timeline
            // already uses "abc", the address becomes "<schema>:abc". The third and fourth parts
            // are not used.
            var sourceAddressParams = sourceAddress.Split(':');
            if (sourceAddressParams.Length != 4) {
                return false;
            }

            if (!int.TryParse(sourceAddressParams[0], out int timelineId)) {
                return false;
            }

            if (!migrationInfo.TargetSourceSchemasById.TryGetValue(timelineId, out string schemaName)) {
                return false;
            }

            var parentTimelineKey = sourceAddressParams[1];
            // The key is set before the duplicate check, so the caller still receives it when
            // false is returned for an existing key.
            timelineKey = parentTimelineKey;
            if (migrationInfo.TargetState.ViewTimelines.Any(x => x.TimelineKey == parentTimelineKey)) {
                return false;
            }

            // Only a successful call reaches this line; on every false return sourceAddress still
            // holds the original address.
            sourceAddress = $"{schemaName}:{timelineKey}";
            return true;
        }
    }
}
