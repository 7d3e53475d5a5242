/*
 * Pairs an array of tags with a notes string, both read-only once constructed.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationDto
    {
        private readonly string[] tags;
        private readonly string notes;


        public string[] Tags
        {
            get
            {
                return tags;
            }
        }

        public string Notes
        {
            get
            {
                return notes;
            }
        }

        /// <summary>
        /// Both arguments are stored as given: there is no copy of the array and no null check, so
        /// a null comes back from the getter.
        /// </summary>
        public TagCombinationDto(
            string[] tags, string notes)
        {
            this.tags = tags;
            this.notes = notes;
        }
    }
}
