using System.IO;

namespace ManicTime.Client.Win.Migrator
{
    /// <summary>
    /// A downloaded file carries its block mark in the stream named Zone.Identifier beside it.
    /// </summary>
    public static class FileUnblocker
    {
        private const string ZoneStreamSuffix = ":Zone.Identifier";

        public static bool IsBlocked(string path)
        {
            return File.Exists(path + ZoneStreamSuffix);
        }

        public static void Unblock(string path)
        {
            File.Delete(path + ZoneStreamSuffix);
        }
    }
}
