/*
 * Stores tag source instances in a document database and defines the document they are stored as.
 * TagSourceInstanceDatabase registers the key, indexes and metadata mapping for
 * TagSourceInstanceDocument when constructed, and SaveAsync then creates each document through the
 * store. The document keeps its id, update time and timestamp read-only. Only the full constructor
 * sets them, and the metadata mapping calls it with the store's id and creation time.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        /// <summary>
        /// The configuration is applied in the constructor, so the store knows the key, indexes and
        /// metadata mapping before the first SaveAsync.
        /// </summary>
        public TagSourceInstanceDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // The key is TagSourceInstanceId. ServiceProviderId and Name share one index, and
            // Timestamp and UpdatedUtcTime have one each. The metadata mapping rebuilds the
            // document with metadata.Id as its key and metadata.CreationTimeUtc as its
            // UpdatedUtcTime, keeping every other field from the document.
            documentDatabase
                .Configure(
                    DocumentConfiguration.Create<TagSourceInstanceDocument>()
                        .HasKey(document => document.TagSourceInstanceId)
                        .WithIndex(document => document.ServiceProviderId, document => document.Name)
                        .WithIndex(document => document.Timestamp)
                        .WithIndex(document => document.UpdatedUtcTime)
                        .WithMetadata(
                            (document, metadata) => new TagSourceInstanceDocument(
                                metadata.Id,
                                document.ServiceProviderId,
                                document.Name,
                                document.StartingTags,
                                document.IsApprovedTagSource,
                                document.Settings,
                                metadata.CreationTimeUtc,
                                document.Timestamp)));
        }

        public async Task<TagSourceInstanceDocument> SaveAsync(
            TagSourceInstanceDocument tagSourceInstance,
            CancellationToken cancellationToken)
        {
            // This always creates rather than updates. It returns the store's result instead of
            // the argument; a document built with the parameterless constructor still has
            // TagSourceInstanceId 0 itself.
            return await this.documentDatabase.CreateAsync(tagSourceInstance, cancellationToken).ConfigureAwait(false);
        }
    }

    public class TagSourceInstanceDocument
    {
        /// <summary>
        /// Read-only. The parameterless constructor leaves it at 0, and only the full constructor
        /// sets it.
        /// </summary>
        private readonly int tagSourceInstanceId;
        private string serviceProviderId;
        private string name;
        private string[] startingTags;
        private bool isApprovedTagSource;
        private ExpandoObject settings;
        /// <summary>
        /// Like the id, these stay at their defaults, DateTime.MinValue and null, unless the full
        /// constructor sets them.
        /// </summary>
        private readonly DateTime updatedUtcTime;
        private readonly string timestamp;

        public int TagSourceInstanceId => this.tagSourceInstanceId;

        public string ServiceProviderId
        {
            get => this.serviceProviderId;
            set => this.serviceProviderId = value;
        }

        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        public string[] StartingTags
        {
            get => this.startingTags;
            set => this.startingTags = value;
        }

        public bool IsApprovedTagSource
        {
            get => this.isApprovedTagSource;
            set => this.isApprovedTagSource = value;
        }

        public ExpandoObject Settings
        {
            get => this.settings;
            set => this.settings = value;
        }

        public DateTime UpdatedUtcTime => this.updatedUtcTime;

        public string Timestamp => this.timestamp;

        /// <summary>
        /// Leaves the id, update time and timestamp at their defaults. Only the settable properties
        /// can be filled afterward, for example by an object initializer.
        /// </summary>
        public TagSourceInstanceDocument()
        {
        }

        public TagSourceInstanceDocument(
            int tagSourceInstanceId,
            string serviceProviderId,
            string name,
            string[] startingTags,
            bool isApprovedTagSource,
            ExpandoObject settings,
            DateTime updatedUtcTime,
            string timestamp)
        {
            this.tagSourceInstanceId = tagSourceInstanceId;
            this.serviceProviderId = serviceProviderId;
            this.name = name;
            this.startingTags = startingTags;
            this.isApprovedTagSource = isApprovedTagSource;
            this.settings = settings;
            this.updatedUtcTime = updatedUtcTime;
            this.timestamp = timestamp;
        }
    }
}
