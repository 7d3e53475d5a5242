namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Read-only group list. Color is nullable, unlike on folders and groups.
    /// </summary>
    public class SourceGroupList
    {
        public int GroupListId { get; }

        public bool DeleteWhenNotUsed { get; }

        public int? Color { get; }

        /// <summary>
        /// The array is exposed as given, so callers can still change its elements.
        /// </summary>
        public int[] GroupIds { get; }

        public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
        {
            GroupListId = groupListId;
            DeleteWhenNotUsed = deleteWhenNotUsed;
            Color = color;
            GroupIds = groupIds;
        }
    }
}
