namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// One focus timer's saved tag, kept as the typed JSON the source stored, with its timer state.
    /// </summary>
    public class LastPomodoroTimerData
    {
        public string TypedJson { get; set; }

        public string TimerState { get; set; }

        public LastPomodoroTimerData(string typedJson, string timerState)
        {
            TypedJson = typedJson;
            TimerState = timerState;
        }
    }
}
