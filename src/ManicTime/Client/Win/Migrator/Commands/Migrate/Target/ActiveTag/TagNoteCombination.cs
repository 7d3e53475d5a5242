/*
 * Pairs an array of tags with a notes string, set once in the constructor and read back through
 * get-only properties.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class TagNoteCombination
    {
        private readonly string[] _tags;
        private readonly string _notes;

        public string[] Tags
        {
            get { return this._tags; }
        }

        public string Notes
        {
            get { return this._notes; }
        }

        /// <summary>
        /// The array is stored as passed, not copied, so later changes the caller makes to it show
        /// through Tags.
        /// </summary>
        public TagNoteCombination(string[] tags, string notes)
        {
            _tags = tags;
            _notes = notes;
        }
    }
}
