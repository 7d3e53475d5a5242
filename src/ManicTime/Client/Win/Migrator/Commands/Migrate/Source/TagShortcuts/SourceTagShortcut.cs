namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    /// <summary>
    /// A keyboard shortcut that applies tag groups and notes; Key holds a single character.
    /// </summary>
    public class SourceTagShortcut
    {
        public string[] TagGroups { get; set; }

        public string Notes { get; set; }

        public char Key { get; set; }
    }
}
