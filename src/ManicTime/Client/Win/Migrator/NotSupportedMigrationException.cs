using System;

namespace ManicTime.Client.Win.Migrator
{
    /// <summary>
    /// The source cannot be migrated; the message says why.
    /// </summary>
    public class NotSupportedMigrationException : Exception
    {
    }
}
