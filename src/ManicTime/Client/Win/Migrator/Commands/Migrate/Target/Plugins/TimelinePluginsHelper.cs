/*
 * Sends a source timeline to the plugin helper that matches its source type name, and that helper
 * fills the target values for the view timeline. Defaults are set first: the caller's timeline
 * key, the source TypeName as schema name, the unchanged source address and null properties. Each
 * helper overwrites only the out values it takes. Cases match exact lowercase strings, so any
 * other name falls to the default branch, which keeps the defaults and returns true. The result is
 * the helper's own; of the helpers called here, only the server one can return false.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.GoogleCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.OutlookCalendar;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ServerTimeline;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins {
    public static class TimelinePluginsHelper {
        public static bool MigrateTargetValues(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, out string viewTimelineKey, out string sourceAddress, out string schemaName, out Dictionary<string, object> properties) {
            var sourceTypeName = sourceTimeline.SourceTypeName;
            viewTimelineKey = timelineKey;
            schemaName = sourceTimeline.TypeName;
            sourceAddress = sourceTimeline.SourceAddress;
            // Properties stays null for skype calls, server and unmatched types, so consumers must
            // accept a null dictionary.
            properties = null;
            switch (sourceTypeName) {
                case "outlookcalendar":
                    return OutlookCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "moves":
                    return MovesHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "googlecalendar":
                    return GoogleCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out viewTimelineKey, out properties);
                case "skypecalls":
                    // Only the schema name changes for this type; its text data is not read.
                    return SkypeCallsHelper.MigrateTargetValues(out schemaName);
                case "server":
                    // Server timelines can overwrite viewTimelineKey and sourceAddress, and they
                    // return false for a malformed address, an unknown timeline id or a key
                    // already used by a target view timeline.
                    return ServerTimelineHelper.MigrateTargetValues(sourceTimeline, out viewTimelineKey, out sourceAddress, migrationInfo: migrationInfo);
                case "exchangeconversationhistorycalls":
                    return ExchangeConversationHistoryCallsHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "exchangecalendar":
                    return ExchangeCalendarHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                case "autotag":
                    return AutoTagTimelineHelper.MigrateTargetValues(sourceTimeline.TextData, out properties);
                default:
                    return true;
            }
        }
    }
}
