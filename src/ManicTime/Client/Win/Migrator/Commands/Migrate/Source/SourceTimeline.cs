namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Read-only timeline record. All values are fixed by the constructor and no value is checked
    /// or converted.
    /// </summary>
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
        /// The arguments are stored in the order given. Mixing up the several string parameters is
        /// not caught at compile time.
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
    }
}
