/*
 * Holds the fixed texts for the console entries the migration writes. Each constant is a complete
 * entry except the not-found pair, which is assembled around a value.
 */
namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    /// <summary>
    /// The texts of the console entries the host is shown.
    /// </summary>
    public static class ConsoleMessages
    {
        /// <summary>
        /// The prefix and suffix go around the missing path: a path of x.db gives "Source database
        /// not found: x.db."
        /// </summary>
        public const string SourceDatabaseNotFoundPrefix = "Source database not found: ";
        public const string SourceDatabaseNotFoundSuffix = ".";
        public const string SourceDatabaseVerified = "Source database verified.";
        public const string CopyingSourceDatabase = "Copying source database.";
        public const string MovingTargetDatabase = "Moving target database.";
        public const string DeletingSourceDatabase = "Deleting source database.";
        public const string MigrationCompleted = "Migration completed.";
    }
}
