using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes
{
    /// <summary>
    /// The entity keys of one change log, so an entity can be found by its key.
    /// </summary>
    public class ChangeLogIndex
    {
        public string ChangeLogKey { get; set; }

        public EntityKeyItem[] Items { get; set; }
    }
}
