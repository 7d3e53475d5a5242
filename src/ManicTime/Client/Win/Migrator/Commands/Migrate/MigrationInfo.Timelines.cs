using System.Collections.Generic;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public partial class MigrationInfo
    {
        /// <summary>
        /// The source timelines, read once and ordered for migration.
        /// </summary>
        public SourceTimeline[] SourceTimelines { get; set; } = new SourceTimeline[0];

        /// <summary>
        /// Migrated timelines by source timeline id.
        /// </summary>
        public Dictionary<int, ViewTimeline> Timelines => SourceTimelineIdToTargetTimelineMap;

        /// <summary>
        /// Target timeline key by source timeline id.
        /// </summary>
        public Dictionary<int, string> SystemTimelineIds { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Schema name by source timeline id, for every source timeline.
        /// </summary>
        public Dictionary<int, string> TargetSourceSchemasById { get; } = new Dictionary<int, string>();

        public TimelineTargetState TargetState { get; } = new TimelineTargetState();

        public class TimelineTargetState
        {
            /// <summary>
            /// The view timelines written so far, in the order they were written.
            /// </summary>
            public List<ViewTimeline> ViewTimelines { get; } = new List<ViewTimeline>();
        }
    }
}
