/*
 * Records in the shared MigrationResult whether the migration completed.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrationStatus
    {
        public static void SetCompleted(bool completed)
        {
            MigrationResult.Completed = completed;
        }
    }
}
