/*
 * Registers four last-active-tag document types with a shared DocumentDatabase and writes each
 * kind through its own async method. The constructor configures every type before returning, so
 * registration comes before any write made through this instance. Each write method hands its
 * document straight to CreateAsync and awaits it with ConfigureAwait(false), so the continuation
 * does not resume on the caller's synchronization context. The cancellation token passes through
 * unchanged.
 */
using Shared.Storage.DocumentDb;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public LastActiveTagDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;

            // Each new instance repeats these four Configure calls on whatever database it is
            // given.
            documentDatabase.Configure(DocumentConfiguration.Create<LastTimerDurations>());
            documentDatabase.Configure(DocumentConfiguration.Create<LastPomodoroTag>());
            documentDatabase.Configure(DocumentConfiguration.Create<LastStopwatchTag>());
            documentDatabase.Configure(DocumentConfiguration.Create<LastActiveTagController>());
        }

        /// <summary>
        /// Writes through CreateAsync, as the three methods below also do.
        /// </summary>
        public async Task UpdateLastTimerDurationsAsync(LastTimerDurations lastTimerDurations, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastPomodoroTagAsync(LastPomodoroTag lastPomodoroTag, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastStopwatchTagAsync(LastStopwatchTag lastStopwatchTag, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
        }

        public async Task UpdateLastActiveTagControllerAsync(LastActiveTagController lastActiveTagController, CancellationToken cancellationToken)
        {
            await documentDatabase.CreateAsync(lastActiveTagController, cancellationToken).ConfigureAwait(false);
        }
    }
}
