namespace Shared.Storage.Timelines
{
    /// <summary>
    /// A target timeline: its key (also the key of its change log) and its change-log schema name.
    /// </summary>
    public class Timeline
    {
        public Timeline(string key, string schemaName)
        {
            Key = key;
            SchemaName = schemaName;
        }

        public string Key { get; }

        public string SchemaName { get; }
    }

    /// <summary>
    /// What a timeline's change-log migration wrote: the last document number, the last sequence
    /// and value number, and how many changes were inserted.
    /// </summary>
    public class ChangeLog
    {
        public string Key { get; set; }

        public int LastDocumentNo { get; set; }

        public int LastSequence { get; set; }

        public int LastValueNo { get; set; }

        public int InsertedCount { get; set; }
    }

    /// <summary>
    /// Types of two fields of the decompiled timeline-migration state machine; the method written
    /// in its place keeps no such value, so they carry no members.
    /// </summary>
    public sealed class MigrationCursor
    {
    }

    public sealed class MigrationWriter
    {
    }
}
