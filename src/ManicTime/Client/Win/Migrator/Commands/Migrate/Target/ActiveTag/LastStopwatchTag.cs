/*
 * Stores a stopwatch's tags and notes, passing both unchanged to TagNoteCombination.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastStopwatchTag : TagNoteCombination
    {
        public LastStopwatchTag(string[] tags, string notes) 
            : base(tags, notes)
        {
        }
    }
}
