/*
 * Turns an auto-tag timeline's text data into a target property dictionary. The parsed text and
 * the tags JSON are always stored. The four description settings are stored only when the parser
 * gave them a value, and the apply-to-days setting falls back to zero.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto;
using ManicTime.Shared;
using Shared.Core.Utilities;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.AutoTagTimeline {
    public static class AutoTagTimelineHelper {

        /// <summary>
        /// Always returns true; no parse outcome is turned into a false result here.
        /// </summary>
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties) {
            var parserAutoTagTimelineTextData = new AutoTagTimelineTextDataParser().Parse(textData);
            properties = new Dictionary<string, object>();
            properties.Set(Ids.Properties.AutoTagTimelineTextData, parserAutoTagTimelineTextData.TextData);
            properties.Set(Ids.Properties.AutoTagTimelineTagsJson, parserAutoTagTimelineTextData.TagsJson);

            // These null checks leave absent settings out of the dictionary entirely, so the
            // target sees a missing key rather than a key holding null.
            if (parserAutoTagTimelineTextData.AlwaysAutoSaveTagDescriptionsEnabled != null)
                properties.Set(Ids.Properties.AutoTagTimelineDescriptionsEnabled, parserAutoTagTimelineTextData.AlwaysAutoSaveTagDescriptionsEnabled);
            if (parserAutoTagTimelineTextData.AutoSavedTagDescriptionsMask != null)
                properties.Set(Ids.Properties.AutoTagTimelineDescriptionsTemplateMask, parserAutoTagTimelineTextData.AutoSavedTagDescriptionsMask);
            if (parserAutoTagTimelineTextData.AutoSavedTagsDescriptionResetDay != null)
                properties.Set(Ids.Properties.AutoTagTimelineDescriptionsResetDay, parserAutoTagTimelineTextData.AutoSavedTagsDescriptionResetDay);
            if (parserAutoTagTimelineTextData.AutoSaveTagDescriptionToday != null)
                properties.Set(Ids.Properties.AutoTagTimelineDescriptionsTodayTagDescription, parserAutoTagTimelineTextData.AutoSaveTagDescriptionToday);
            // Unlike the settings above, this key is always written; a null ApplyToUnknownDays is
            // stored as 0.
            properties.Set(Ids.Properties.AutoTagTimelineApplyToDays, parserAutoTagTimelineTextData.ApplyToUnknownDays ?? 0);
            return true;
        }
    }
}
