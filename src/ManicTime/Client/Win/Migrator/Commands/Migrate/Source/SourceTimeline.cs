/*
 * Holds a timeline as get-only values, built from typed values, from a database row's columns of
 * the same names, or from the client-keyed shape. That shape puts the guid into SourceAddress, the
 * type index as text into TypeName and the root rule index into DisplayOrder. For example,
 * typeIndex 3 gives TypeName "3", and a null typeIndex leaves TypeName null. A null rootRuleIndex
 * gives DisplayOrder 0, and UpdateInterval is always 0 in that shape.
 */
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public class SourceTimeline
    {
        public int TimelineId { get; }

        public string TypeName { get; }

        public string DisplayName { get; }

        public int DisplayOrder { get; }

        public string GenericTypeName { get; }

        public string SourceTypeName { get; }

        public string SourceAddress { get; }

        public int UpdateInterval { get; }

        public string TextData { get; }

        /// <summary>
        /// Values are stored as given, with no checks.
        /// </summary>
        public SourceTimeline(int timelineId, string typeName, string displayName, int displayOrder,
            string genericTypeName, string sourceTypeName, string sourceAddress, int updateInterval, string textData)
        {
            TimelineId = timelineId;
            TypeName = typeName;
            DisplayName = displayName;
            DisplayOrder = displayOrder;
            GenericTypeName = genericTypeName;
            SourceTypeName = sourceTypeName;
            SourceAddress = sourceAddress;
            UpdateInterval = updateInterval;
            TextData = textData;
        }

        /// <summary>
        /// Every column is read by name; Id becomes TimelineId.
        /// </summary>
        public SourceTimeline(DatabaseRow row)
            : this(row.Get<int>("Id"), row.Get<string>("TypeName"), row.Get<string>("DisplayName"), row.Get<int>("DisplayOrder"),
                row.Get<string>("GenericTypeName"), row.Get<string>("SourceTypeName"), row.Get<string>("SourceAddress"), row.Get<int>("UpdateInterval"), row.Get<string>("TextData"))
        {
        }

        /// <summary>
        /// The shape the client-keyed timeline reader gives: only the id, name and type index carry over.
        /// </summary>
        public SourceTimeline(int id, int clientId, string guid, string name, int? rootRuleIndex, int rootRuleId, string updateTime, int? typeIndex, bool affectsWebSearch)
            : this(id, typeIndex?.ToString(), name, rootRuleIndex ?? 0, null, null, guid, 0, null)
        {
        }
    }
}
