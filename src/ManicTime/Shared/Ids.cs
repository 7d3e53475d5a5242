/*
 * Holds the string names the target stores timeline schemas and timeline properties under.
 * Migration code compares with or writes these names, so each value must match the target's
 * spelling exactly. A value that differs from the target's name matches no target schema or
 * property.
 */
namespace ManicTime.Shared
{
    /// <summary>
    /// Names the target uses for timeline schemas and timeline properties.
    /// </summary>
    public static class Ids
    {
        /// <summary>
        /// Schema names of target timelines, which code can check a migrated timeline's schema
        /// against.
        /// </summary>
        public static class Timeline
        {
            public const string SkypeCalls = "SkypeCalls";
        }

        /// <summary>
        /// Property names kept on migrated timelines. They are grouped by the kind of timeline that
        /// uses them: auto-tag timelines and several calendar and location timelines.
        /// </summary>
        public static class Properties
        {
            /// <summary>
            /// The AutoTagTimeline names are settings of a timeline that tags automatically: its
            /// days, descriptions, tags as JSON and text data.
            /// </summary>
            public const string AutoTagTimelineApplyToDays = "AutoTagTimelineApplyToDays";
            public const string AutoTagTimelineDescriptionsEnabled = "AutoTagTimelineDescriptionsEnabled";
            public const string AutoTagTimelineDescriptionsResetDay = "AutoTagTimelineDescriptionsResetDay";
            public const string AutoTagTimelineDescriptionsTemplateMask = "AutoTagTimelineDescriptionsTemplateMask";
            public const string AutoTagTimelineDescriptionsTodayTagDescription = "AutoTagTimelineDescriptionsTodayTagDescription";
            public const string AutoTagTimelineTagsJson = "AutoTagTimelineTagsJson";
            public const string AutoTagTimelineTextData = "AutoTagTimelineTextData";
            public const string ExchangeCalendarTimelineConnectionSource = "ExchangeCalendarTimelineConnectionSource";
            public const string ExchangeCalendarTimelineDisplayName = "ExchangeCalendarTimelineDisplayName";
            public const string ExchangeCalendarTimelineOwner = "ExchangeCalendarTimelineOwner";
            public const string ExchangeCalendarTimelinePersonalFolderName = "ExchangeCalendarTimelinePersonalFolderName";
            public const string GoogleCalendarCalendarName = "GoogleCalendarCalendarName";
            public const string GoogleCalendarLogin = "GoogleCalendarLogin";
            public const string MovesAuthUserName = "MovesAuthUserName";
            public const string MovesOwner = "MovesOwner";
            public const string OutlookCalendarCalendarName = "OutlookCalendarCalendarName";
            public const string OutlookCalendarStore = "OutlookCalendarStore";
        }
    }
}
