/*
 * Gives the shape of the JSON an auto-tag timeline keeps in its text data, read through the
 * generic TextDataParser. The nullable values keep an absent setting apart from false or zero.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public class AutoTagTimelineTextData
    {
        public string TextData { get; set; }

        public string TagsJson { get; set; }

        public bool? AlwaysAutoSaveTagDescriptionsEnabled { get; set; }

        public string AutoSavedTagDescriptionsMask { get; set; }

        public int? AutoSavedTagsDescriptionResetDay { get; set; }

        public string AutoSaveTagDescriptionToday { get; set; }

        public int? ApplyToUnknownDays { get; set; }
    }

    public class AutoTagTimelineTextDataParser : TextDataParser<AutoTagTimelineTextData>
    {
    }
}
