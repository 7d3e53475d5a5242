/*
 * Stores tag combination lists as documents in a document database. The constructor registers the
 * list type before any other use: the key is the integer list id as a string, and the index is the
 * timestamp string. Saving passes the list straight to the database's create call and returns what
 * the database hands back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationListDatabase
    {
        private readonly DocumentDatabase db;


        public TagCombinationListDatabase(
            DocumentDatabase documentDatabase)
        {
            this.db = documentDatabase;

            // A null Timestamp would throw in the IndexBy lambda when the index is computed,
            // because ToString is called on it directly.
            db.Configure(
                DocumentConfiguration.Create<
                    TagCombinationListDto>()
                .HasKey(tagCombinationList => tagCombinationList
                    .TagCombinationListId)
                .KeyBy(tagCombinationList =>
                    tagCombinationList.TagCombinationListId.ToString())
                .IndexBy(tagCombinationList =>
                    tagCombinationList.Timestamp.ToString())
                .WithMetadata(
                    (tagCombinationList, documentMetadata) => {
                        // A document handed back has its list id overwritten with the id from
                        // the document metadata.
                        tagCombinationList.TagCombinationListId =
                            documentMetadata.Id;
                        return tagCombinationList;
                    }));
        }


        /// <summary>
        /// The returned list is the one the database hands back, so its id comes from the metadata
        /// step configured above, not from the value passed in.
        /// </summary>
        public async Task<TagCombinationListDto>
            SaveTagCombinationListAsync(
                TagCombinationListDto tagCombinationListDto,
                CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation resume without the caller's
            // synchronization context.
            return await db.CreateAsync(
                tagCombinationListDto, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
