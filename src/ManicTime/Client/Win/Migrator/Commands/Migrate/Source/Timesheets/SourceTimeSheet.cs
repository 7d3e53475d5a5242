/*
 * One saved timesheet from the source database: its date range, totals, columns, chosen timelines,
 * rounding, filter, time format flag, and name or name translation key, all filled from a JSON
 * row.
 */
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Database;

using Oblatix.ManicTime.Shared.TimeSheet;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimeSheet
    {
        public SourceDateRangeViewSave DateRangeViewSave { get; set; }

        public TotalType TotalByViewSave { get; set; }

        public SourceColumnsViewSave ColumnsViewSave { get; set; }

        public SourceTimelineSelectViewSave TimelineSelectViewSave { get; set; }

        public SourceRoundViewSave RoundViewSave { get; set; }

        public string Filter { get; set; }

        public bool UseTimeFormat { get; set; }

        public string Name { get; set; }

        public string NameTranslationKey { get; set; }

        public SourceTimeSheet()
        {
        }

        /// <summary>
        /// A row whose Data column holds the JSON document.
        /// </summary>
        public SourceTimeSheet(DatabaseRow row)
        {
            // PopulateObject sets only the members present in the JSON and creates the nested view
            // objects as needed; members absent from the JSON stay null or keep their defaults.
            JsonConvert.PopulateObject(row.Get<string>("Data"), this, JsonSettingsProvider.GetSettings());
        }
    }
}
