/*
 * Holds the work and break timer data as one document.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastPomodoroTag
    {
        public LastPomodoroTimerData WorkTag { get; set; }

        public LastPomodoroTimerData BreakTag { get; set; }

        /// <summary>
        /// Takes the break data first and the work data second.
        /// </summary>
        public LastPomodoroTag(LastPomodoroTimerData breakTag, LastPomodoroTimerData workTag)
        {
            WorkTag = workTag;
            BreakTag = breakTag;
        }
    }
}
