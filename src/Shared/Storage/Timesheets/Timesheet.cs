namespace Shared.Storage.Timesheets
{
    /// <summary>
    /// One timesheet view as the target stores it, filled by TimesheetMigrator.
    /// </summary>
    public class Timesheet
    {
        public string Name { get; set; }

        public string NameTranslationKey { get; set; }

        /// <summary>
        /// -1 when the source timesheet has no date range.
        /// </summary>
        public int DateRangeType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// -1 when the source timesheet has rounding turned off.
        /// </summary>
        public int RoundingType { get; set; }

        public int RoundingValue { get; set; }

        public string Tags { get; set; }

        public bool IsDeleted { get; set; }
    }
}
