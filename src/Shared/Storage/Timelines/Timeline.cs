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
    /// Type of the first result of the per-timeline change-log migration; nothing reads it, so it
    /// carries no members.
    /// </summary>
    public class ChangeLog
    {
    }

    /// <summary>
    /// Types of two fields of the timeline-migration state machine; MigrateTimelinesAsync keeps no
    /// such value, so they carry no members.
    /// </summary>
    public sealed class MigrationCursor
    {
    }

    public sealed class MigrationWriter
    {
    }
}
