/*
 * Mutable record for one saved list of tag combinations: an integer id, two timestamp strings and
 * the combinations array. The database class keys it by the id and indexes it by Timestamp. It
 * overwrites the id from document metadata when a document comes back, so an id set before saving
 * need not match the stored one.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationListDto
    {
        private int tagCombinationListId;
        private string timestamp;
        /// <summary>
        /// Only Timestamp feeds the database index; this second timestamp is just carried along.
        /// </summary>
        private string cacheTimestamp;
        /// <summary>
        /// Held by reference, with no copy on get or set.
        /// </summary>
        private TagCombinationDto[] tagCombinations;


        public int TagCombinationListId
        {
            get
            {
                return tagCombinationListId;
            }
            set
            {
                tagCombinationListId = value;
            }
        }
        public string Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                timestamp = value;
            }
        }

        public string CacheTimestamp
        {
            get
            {
                return cacheTimestamp;
            }
            set
            {
                cacheTimestamp = value;
            }
        }

        public TagCombinationDto[] TagCombinations
        {
            get
            {
                return tagCombinations;
            }
            set
            {
                tagCombinations = value;
            }
        }
    }
}
