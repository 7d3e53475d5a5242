/*
 * Supplies the fixed Skype calls schema id as the target schema name and always returns true.
 */
using ManicTime.Shared;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls {
    public static class SkypeCallsHelper {
        public static bool MigrateTargetValues(out string schemaName) {
            schemaName = Ids.Timeline.SkypeCalls;
            return true;
        }
    }
}
