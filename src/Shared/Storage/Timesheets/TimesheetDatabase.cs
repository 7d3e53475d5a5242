/*
 * Saves each migrated timesheet by handing it, with the caller's cancellation token, to the shared
 * document database in one call.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.Timesheets
{
    /// <summary>
    /// Writes migrated timesheets into the document store, one document each.
    /// </summary>
    public class TimesheetDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TimesheetDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
        }

        public async Task SaveAsync(Timesheet timesheet, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the rest run on any thread instead of the caller's
            // context.
            await documentDatabase.CreateAsync(timesheet, cancellationToken).ConfigureAwait(false);
        }
    }
}
