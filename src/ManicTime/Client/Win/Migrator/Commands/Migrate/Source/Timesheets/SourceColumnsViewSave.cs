/*
 * A saved columns view: whether comments are included, whether all-zero columns are hidden, and
 * the column types as integers.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceColumnsViewSave
    {
        public bool IncludeComments { get; set; }

        public bool HideZeroResultColumns { get; set; }

        public int[] ColumnTypes { get; set; }
    }
}
