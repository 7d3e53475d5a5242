namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// The focus timer's last work and break tags, each as typed JSON with its timer state (JSON in
    /// SyncData).
    /// </summary>
    public class SourceLastPomodoroTag
    {
        public string WorkTypedJson { get; set; }

        public string WorkTimerState { get; set; }

        public string BreakTypedJson { get; set; }

        public string BreakTimerState { get; set; }
    }
}
