/*
 * Record of one timeline share on a server: the local int TimelineId beside the server's string
 * ServerTimelineId, plus the owner and the email or team it is shared with.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceTimelineShare
    {
        public int TimelineShareId { get; set; }

        public int ServerId { get; set; }

        public int TimelineId { get; set; }

        public string ServerTimelineId { get; set; }

        public string UpdateStateKey { get; set; }

        public string OwnerEmail { get; set; }

        public string SharedWithEmail { get; set; }

        public string SharedWithTeamUniqueId { get; set; }

        public DateTime Start { get; set; }

        public string ThumbnailKey { get; set; }
    }
}
