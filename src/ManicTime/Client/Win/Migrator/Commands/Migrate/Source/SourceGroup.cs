/*
 * Holds a group as get-only values, built from typed values, from a database row, or from either
 * of two text shapes. The tag-view shape parses the folder id with int.Parse, so a null folder
 * throws rather than giving no folder; its rule and update time are dropped and it has no icons.
 * The named-group shape has color 0 and no icons, folder, text or key; for example isActive false
 * gives DeleteWhenNotUsed true.
 */
using Oblatix.ManicTime.Shared.Database;
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceGroup
    {
        public int GroupId { get; }

        public string DisplayName { get; }

        public int Color { get; }

        public byte[] Icon16 { get; }

        public byte[] Icon32 { get; }

        public int? FolderId { get; }

        public string TextData { get; }

        public string Key { get; }

        public bool DeleteWhenNotUsed { get; }

        public bool SkipColor { get; }

        /// <summary>
        /// Values are stored as given; the icon arrays are kept by reference, not copied.
        /// </summary>
        public SourceGroup(int groupId, string displayName, int color, byte[] icon16, byte[] icon32, int? folderId, string textData, string key, bool deleteWhenNotUsed, bool skipColor)
        {
            GroupId = groupId;
            DisplayName = displayName;
            Color = color;
            Icon16 = icon16;
            Icon32 = icon32;
            FolderId = folderId;
            TextData = textData;
            Key = key;
            DeleteWhenNotUsed = deleteWhenNotUsed;
            SkipColor = skipColor;
        }

        /// <summary>
        /// Returns a new group with FolderId null and every other value unchanged; this group is
        /// left as it was, and both groups share the same icon arrays.
        /// </summary>
        public SourceGroup WithoutFolder()
        {
            return new SourceGroup(GroupId, DisplayName, Color, Icon16, Icon32, null,
                TextData, Key, DeleteWhenNotUsed, SkipColor);
        }

        /// <summary>
        /// FolderId is read as int?, so a row with no folder keeps a null folder instead of 0.
        /// </summary>
        public SourceGroup(DatabaseRow row)
            : this(row.Get<int>("Id"), row.Get<string>("DisplayName"), row.Get<int>("Color"), row.Get<byte[]>("Icon16"), row.Get<byte[]>("Icon32"),
                row.Get<int?>("FolderId"), row.Get<string>("TextData"), row.Get<string>("Key"), row.Get<bool>("DeleteWhenNotUsed"), row.Get<bool>("SkipColor"))
        {
        }

        /// <summary>
        /// The shape the tag-view group readers give: id, name and folder as text; the view's
        /// numbers and time do not carry over.
        /// </summary>
        public SourceGroup(string groupId, string displayName, string folderId, int color, int rule, DateTime updated, string textData, string key, bool deleteWhenNotUsed, bool skipColor)
            : this(int.Parse(groupId), displayName, color, null, null, int.Parse(folderId), textData, key, deleteWhenNotUsed, skipColor)
        {
        }

        /// <summary>
        /// The shape the named-group reader gives: id and name; an inactive group is deleted when not used.
        /// </summary>
        public SourceGroup(string groupId, string displayName, bool isActive, long? utcOffset, string groupType, long groupOrder)
            : this(int.Parse(groupId), displayName, 0, null, null, null, null, null, !isActive, false)
        {
        }
    }
}
