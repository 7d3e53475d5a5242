/*
 * Stores statistics groups in a document database. The constructor first registers how the group
 * type is keyed, indexed and given its metadata. SaveAsync then creates or updates a group,
 * depending on whether it already has an id.
 */
using Shared.Storage.DocumentDb;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    public class StatisticsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public StatisticsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // The id is auto-incremented and Name and UpdatedUtcTime are indexed. Timestamp is
            // marked as ignored. The metadata callback rebuilds the immutable DTO through
            // SetMetadata, carrying the database's id, timestamp and update time.
            this.documentDatabase
                .Configure<StatisticsGroupDto>(c =>
                    c.HasKey(x => x.StatisticsGroupId)
                        .IsAutoIncrement()
                        .HasIndex(x => new { x.Name }, true)
                        .HasIndex(x => x.UpdatedUtcTime)
                        .Ignore(x => x.Timestamp)
                        .WithMetadata((p, m) => p.SetMetadata(m.Id, m.Timestamp, m.UpdatedUtcTime)));
        }

        public async Task<StatisticsGroupDto> SaveAsync(StatisticsGroupDto statisticsGroup, CancellationToken cancellationToken)
        {
            // Zero is the id of a group that has never been stored, so it is created. Any other id
            // is updated, and the caller gets back whatever the database returns.
            if (statisticsGroup.StatisticsGroupId == default(int))
                return await documentDatabase.CreateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            return await documentDatabase.UpdateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
        }
    }
}
