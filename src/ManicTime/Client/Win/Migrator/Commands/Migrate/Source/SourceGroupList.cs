using Oblatix.ManicTime.Shared.Database;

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

        /// <summary>
        /// One GroupListMembers row: the list with that one member.
        /// </summary>
        public SourceGroupList(DatabaseRow row)
            : this(row.Get<int>("GroupListId"), false, null, new[] { row.Get<int>("GroupId") })
        {
        }

        /// <summary>
        /// The shape the list reader by group gives; the name does not carry over.
        /// </summary>
        public SourceGroupList(int groupListId, string listName, bool isActive, int[] groupIds)
            : this(groupListId, !isActive, null, groupIds)
        {
        }
    }
}
