namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>
    /// Names of the two tables each change log has: its changes and their compressed contents.
    /// </summary>
    public static class SqlTimelineDatabase
    {
        public static string GetChangeTableName(string changeLogKey)
        {
            return Quote("Changes_" + changeLogKey);
        }

        public static string GetContentTableName(string changeLogKey)
        {
            return Quote("Contents_" + changeLogKey);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
