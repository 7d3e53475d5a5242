namespace Oblatix.ManicTime.Shared.TimeSheet
{
    /// <summary>
    /// What a timesheet totals its rows by.
    /// </summary>
    public enum TotalType
    {
        None,
        Day,
        Week,
        Month
    }
}
