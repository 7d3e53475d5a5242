/*
 * A process-wide static flag that ProgressReport reads to decide whether to report completion.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrationResult
    {
        public static bool Completed { get; set; }
    }
}
