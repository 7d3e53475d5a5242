/*
 * One tag shortcut from the source database, holding its tag groups, notes and a single key
 * character, read from a JSON row.
 */
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    public class SourceTagShortcut
    {
        public string[] TagGroups { get; set; }

        public string Notes { get; set; }

        public char Key { get; set; }

        public SourceTagShortcut()
        {
        }

        /// <summary>
        /// A row whose Data column holds the JSON document.
        /// </summary>
        public SourceTagShortcut(DatabaseRow row)
        {
            // PopulateObject fills this instance in place, so members absent from the JSON keep
            // their defaults.
            JsonConvert.PopulateObject(row.Get<string>("Data"), this, JsonSettingsProvider.GetSettings());
        }
    }
}
