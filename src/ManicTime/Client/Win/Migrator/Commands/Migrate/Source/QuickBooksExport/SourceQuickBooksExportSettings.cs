/*
 * Holds settings for a QuickBooks export as plain properties with no behavior of their own; most
 * settings come as a pair of an Item string and a Text string.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport
{
    public class SourceQuickBooksExportSettings
    {
        public string JobItem { get; set; }

        public string JobText { get; set; }

        public string EmployeeItem { get; set; }

        public string EmployeeText { get; set; }

        public string ServiceItemItem { get; set; }

        public string ServiceItemText { get; set; }

        public bool IsItemUnderJob { get; set; }

        public string PayrollItemItem { get; set; }

        public string PayrollItemText { get; set; }

        public string NotesItem { get; set; }

        public string NotesText { get; set; }

        public string BillableItem { get; set; }

        /// <summary>
        /// Billable is held as an int, while IsItemUnderJob is a bool.
        /// </summary>
        public int Billable { get; set; }
    }
}
