/*
 * Keeps, for one FreshBooks project on one day, the ids of time entries owned by the plugin, keyed
 * by a single Index string. CreateIndex and CreateNew write that Index as the invariant short
 * date, a comma, then the project id. GetDate and GetProjectId split it back at the comma, so both
 * expect that shape.
 */
using System;
using System.Globalization;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksDailyTimeEntryPerProjectDocument
    {
        private string[] pluginOwnedTimeEntryIds;
        private string index;

        public string[] PluginOwnedTimeEntryIds
        {
            get => this.pluginOwnedTimeEntryIds;
            set => this.pluginOwnedTimeEntryIds = value;
        }

        public string Index
        {
            get => this.index;
            set => this.index = value;
        }

        /// <summary>
        /// Takes the date from the text before the first comma, read as CreateIndex writes it.
        /// </summary>
        public DateTime GetDate()
        {
            var indexParts = this.Index.Split(new[] {','});
            var dateString = indexParts[0];
            return DateTime.Parse(dateString, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the text after the first comma as an int. An Index without a comma makes
        /// indexParts[1] throw, and a non-numeric id makes int.Parse throw.
        /// </summary>
        public int GetProjectId()
        {
            var indexParts = this.Index.Split(new[] {','});
            return int.Parse(indexParts[1]);
        }

        public static string CreateIndex(string projectId, DateTime date)
        {
            // The invariant "d" format is month/day/four-digit year, so project "42" gives
            // "MM/dd/yyyy,42" with that day's digits filled in.
            return string.Concat(date.ToString("d", CultureInfo.InvariantCulture), ",", projectId);
        }

        public static FreshBooksDailyTimeEntryPerProjectDocument CreateNew(string projectId, DateTime date)
        {
            var freshBooksDailyTimeEntryPerProjectProjection = new FreshBooksDailyTimeEntryPerProjectDocument();

            // Starts with an empty array rather than null, so a new document holds no entry ids
            // yet.
            freshBooksDailyTimeEntryPerProjectProjection.PluginOwnedTimeEntryIds = new string[0];
            freshBooksDailyTimeEntryPerProjectProjection.Index = CreateIndex(projectId, date);

            return freshBooksDailyTimeEntryPerProjectProjection;
        }
    }
}
