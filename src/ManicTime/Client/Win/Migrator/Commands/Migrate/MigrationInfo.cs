/*
 * Holds the state shared across one migration: a map from source server ids to target server id
 * strings, a map from source timeline ids to target ViewTimeline objects, and an optional primary
 * source server id. Both dictionaries are created empty in the constructor and handed out by
 * reference, so callers fill them directly.
 */
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public partial class MigrationInfo
    {
        readonly Dictionary<int, string> sourceServerIdToTargetServerIdMap;

        int? primarySourceServerId;

        readonly Dictionary<int, Target.Core.ViewTimeline> sourceTimelineIdToTargetTimelineMap;

        public Dictionary<int, string> SourceServerIdToTargetServerIdMap { get { return this.sourceServerIdToTargetServerIdMap; } }

        public int? PrimarySourceServerId { get { return this.primarySourceServerId; } private set { this.primarySourceServerId = value; } }

        public Dictionary<int, Target.Core.ViewTimeline> SourceTimelineIdToTargetTimelineMap { get { return this.sourceTimelineIdToTargetTimelineMap; } }

        public MigrationInfo()
        {
            this.sourceTimelineIdToTargetTimelineMap = new Dictionary<int, Target.Core.ViewTimeline>();
            this.sourceServerIdToTargetServerIdMap = new Dictionary<int, string>();
        }

        /// <summary>
        /// Passing null clears any previously set primary server.
        /// </summary>
        public void SetPrimaryServer(int? primarySourceServerId)
        {
            this.primarySourceServerId = primarySourceServerId;
        }
    }
}
