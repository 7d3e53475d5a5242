namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// The stopwatch's last tags and notes as the source keeps them (JSON in StateVariables).
    /// </summary>
    public class SourceLastStopwatchTag
    {
        public string[] Tags { get; set; }

        public string Notes { get; set; }
    }
}
