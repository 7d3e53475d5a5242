namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// Keys of the global settings, and the values some of them take.
    /// </summary>
    public static class As
    {
        public const string SourceDataDirectory = "SourceDataDirectory";
        public const string DataDirectory = "DataDirectory";
        public const string TrackedDataDatabasePath = "TrackedDataDatabasePath";
        public const string DatabasePassword = "DatabasePassword";
        public const string DatabaseProvider = "DatabaseProvider";
        public const string ConnectionString = "ConnectionString";

        public const string SqliteDatabaseProvider = "Sqlite";
    }
}
