/*
 * Streams the rows of the FreshBooksDailyTimeEntryPerProjectDocuments table as documents, one per
 * row, holding the day, project id and connected flag. The method is an iterator, so nothing runs
 * until it is enumerated; the cancellation check, the scope and the connection all start at the
 * first MoveNext. The connection stays open until enumeration ends or the enumerator is disposed.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>
            QueryFreshBooksDailyTimeEntryPerProjectDocuments(CancellationToken cancellationToken)
        {
            // The token is checked once here, before the connection opens; the row loop itself
            // never checks it.
            cancellationToken.ThrowIfCancellationRequested();
            using (DisposableFactory.Create("QueryFreshBooksDailyTimeEntryPerProjectDocuments", null))
            using (var connection = OpenConnection(cancellationToken))
            {
                var query = "SELECT Date , Project , IsConnected FROM FreshBooksDailyTimeEntryPerProjectDocuments";
                // The query takes no parameters, so an empty array is passed.
                foreach (var values in connection.Query(query, Array.Empty<KeyValuePair<string, object>>()))
                {
                    // The three columns are copied into the document: the day, the project and
                    // whether it is connected.
                    var document = new SourceFreshBooksDailyTimeEntryPerProjectDocument { Date = Convert.ToString(values[0], null) };
                    document.ProjectId = Convert.ToString(values[1], null);
                    // Convert.ToBoolean gives false for a null value.
                    document.IsConnected = Convert.ToBoolean(values[2]);
                    yield return document;
                }
            }
        }
    }
}
