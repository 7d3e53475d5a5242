namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Holds both focus-timer tags together, so the work and break tags are always saved as one
    /// document.
    /// </summary>
    public class LastPomodoroTag
    {
        public TagNoteCombination WorkTag { get; set; }

        public TagNoteCombination BreakTag { get; set; }

        public LastPomodoroTag(TagNoteCombination workTag, TagNoteCombination breakTag)
        {
            WorkTag = workTag;
            BreakTag = breakTag;
        }
    }
}
