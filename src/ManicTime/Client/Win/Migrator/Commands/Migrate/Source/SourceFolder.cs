namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Read-only snapshot of one folder row, fixed at construction.
    /// </summary>
    public class SourceFolder
    {
        public int FolderId { get; }

        public string DisplayName { get; }

        public int Color { get; }

        public string Key { get; }

        public SourceFolder(int folderId, string displayName, int color, string key)
        {
            FolderId = folderId;
            DisplayName = displayName;
            Color = color;
            Key = key;
        }
    }
}
