using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Helpers
{
    /// <summary>
    /// A timed scope around one read of the source database.
    /// </summary>
    public static class SourceDatabaseContext
    {
        public static IDisposable Create()
        {
            return DisposableFactory.Create(nameof(SourceDatabaseContext), null);
        }
    }
}
