/*
 * Holds a folder as get-only values, built from typed values, from a row's Id, DisplayName, Color
 * and Key columns, or from text. In the text form, int.Parse throws on a null or non-numeric id,
 * and a null color becomes 0; for example ("5", "Work", null, "k") gives folder 5 with color 0.
 */
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceFolder
    {
        public int FolderId { get; }

        public string DisplayName { get; }

        public int Color { get; }

        public string Key { get; }

        /// <summary>
        /// Values are stored as given, with no checks.
        /// </summary>
        public SourceFolder(int folderId, string displayName, int color, string key)
        {
            FolderId = folderId;
            DisplayName = displayName;
            Color = color;
            Key = key;
        }

        public SourceFolder(DatabaseRow row)
            : this(row.Get<int>("Id"), row.Get<string>("DisplayName"), row.Get<int>("Color"), row.Get<string>("Key"))
        {
        }

        /// <summary>
        /// The shape the owner-keyed folder reader gives, every value as text.
        /// </summary>
        public SourceFolder(string folderId, string displayName, string color, string key)
            : this(int.Parse(folderId), displayName, color != null ? int.Parse(color) : 0, key)
        {
        }
    }
}
