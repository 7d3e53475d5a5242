/*
 * Holds the FreshBooks tag source settings in the target layout as a plain set of read-write
 * properties with no logic. FreshBooksHelper fills each one from the matching source setting and
 * adds the rebuilt daily documents. It then converts the whole object into the dynamic Settings of
 * the tag source document.
 */
using System;
using Oblatix.ManicTime.Shared.TimeSheet;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksTagSourceSettings
    {
        private FreshBooksOAuthCredentials freshBooksOAuthCredentials;
        private FreshBooksProjectDto[] projectModelItems;
        private DateTime? lastWorkUpdateFrom;
        private DateTime? lastWorkUpdateTo;
        private bool enableRounding;
        private bool neverRoundToZero;
        private int roundingPrecisionInMinutes;
        private RoundingOption roundingOption;
        private FreshBooksSyncGroupOption groupByOption;
        private FreshBooksDailyTimeEntryPerProjectDocument[] documents;

        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials
        {
            get => this.freshBooksOAuthCredentials;
            set => this.freshBooksOAuthCredentials = value;
        }

        public FreshBooksProjectDto[] ProjectModelItems
        {
            get => this.projectModelItems;
            set => this.projectModelItems = value;
        }

        /// <summary>
        /// Nullable. The helper copies these as they are, so a source with no recorded update range
        /// keeps null here rather than a default date.
        /// </summary>
        public DateTime? LastWorkUpdateFrom
        {
            get => this.lastWorkUpdateFrom;
            set => this.lastWorkUpdateFrom = value;
        }

        public DateTime? LastWorkUpdateTo
        {
            get => this.lastWorkUpdateTo;
            set => this.lastWorkUpdateTo = value;
        }

        public bool EnableRounding
        {
            get => this.enableRounding;
            set => this.enableRounding = value;
        }

        public bool NeverRoundToZero
        {
            get => this.neverRoundToZero;
            set => this.neverRoundToZero = value;
        }

        /// <summary>
        /// There is no range check; whatever the source held, including zero, is carried over
        /// unchanged.
        /// </summary>
        public int RoundingPrecisionInMinutes
        {
            get => this.roundingPrecisionInMinutes;
            set => this.roundingPrecisionInMinutes = value;
        }

        public RoundingOption RoundingOption
        {
            get => this.roundingOption;
            set => this.roundingOption = value;
        }

        public FreshBooksSyncGroupOption GroupByOption
        {
            get => this.groupByOption;
            set => this.groupByOption = value;
        }

        /// <summary>
        /// One entry per project and day, each with its owned time entry ids and an Index of date,
        /// comma, project id.
        /// </summary>
        public FreshBooksDailyTimeEntryPerProjectDocument[] Documents
        {
            get => this.documents;
            set => this.documents = value;
        }
    }
}
