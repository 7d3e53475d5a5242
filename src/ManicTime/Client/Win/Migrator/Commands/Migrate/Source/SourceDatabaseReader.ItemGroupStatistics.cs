/*
 * Reads statistics from the source database: which item each active group row points to, per-item
 * duration totals inside a time window, and per-group counts with duration aggregates. The three
 * methods are lazy iterators built the same way. On first enumeration each one checks
 * cancellation, opens its own context and connection, and runs one SQL query. It then maps every
 * result row into a statistics object, checking the token again before each yield. They read no
 * fields in this part of the class, so they can be called in any order. Each result must be
 * enumerated to the end or disposed so that its connection is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Shared.Storage;
using Shared.Extensions;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Helpers;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Yields one entry per activeitemgroup row, holding the item id and the title of the
        /// linked item. Nothing runs at call time; the body starts on the first MoveNext, so a
        /// token that is already cancelled throws only when enumeration begins. The connection
        /// stays open until the caller finishes or disposes the enumerator.
        /// </summary>
        public IEnumerable<SourceDbGroupStatistics> GetGroupsStatisticsWithItems(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Runs when enumeration starts, before any database work, so a cancelled request never
            // opens a connection.
            cancellationToken.ThrowIfCancellationRequested();
            // Both resources live as long as the iterator. Breaking out of a foreach, or an
            // exception from the token check, disposes them through these using blocks.
            using (var context = SourceDatabaseContext.Create())
            using (SqlCeConnection conn = this.CreateConnection(cancellationToken))
            {
                // The left join keeps activeitemgroup rows whose item is missing; for those rows
                // title comes back empty. Only columns 0 and 1 are read below, by position, so the
                // first two select columns must keep this order.
                string SqlGroupItems = @"select 
                        aig.iditem, i.title, i.aliasfromtitle, aig.idparentfromitemgroup
                    from activeitemgroup AS aig
                    left join item AS i on aig.iditem = i.iditem;";

                // Query takes no parameters here. Rows are read one at a time while the connection
                // is open, not buffered first.
                foreach (var i in conn.Query(SqlGroupItems))
                {
                    // Checked once per row, so a long result can be stopped between rows. The
                    // throw leaves the iterator and closes the connection.
                    cancellationToken.ThrowIfCancellationRequested();
                    // GroupName is filled from the item title (column 1). The null-conditional
                    // avoids an exception when the column value is null. ItemId converts to a
                    // nullable int, so a row without a linked item still produces an entry.
                    yield return new SourceDbGroupStatistics
                    {
                        GroupName = i[1]?.ToString(),
                        ItemId = i[0].To<int?>()
                    };
                }
            }
        }

        /// <summary>
        /// Returns items ranked by their total positive duration whose end time falls in the window
        /// from start up to end. The order comes from the SQL: highest sum first. Like the other
        /// readers it is lazy, so start and end are bound only when enumeration begins. Example:
        /// item 7 with in-window rows of lastduration 30, 0 and 20 gives durationSum 50. The zero
        /// row is filtered out and the other two are summed. Item 7 is then placed after any item
        /// whose sum is larger than 50.
        /// </summary>
        public IEnumerable<SourceDbTopStatistics> GetTopItemStatistics(DateTime start, DateTime end, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Runs on the first MoveNext, not when the method is called, because the method is an
            // iterator.
            cancellationToken.ThrowIfCancellationRequested();
            // Opened per enumeration and disposed when enumeration ends, is abandoned through
            // Dispose, or throws.
            using (var context = SourceDatabaseContext.Create())
            using (SqlCeConnection conn = this.CreateConnection(cancellationToken))
            {
                // Only rows with lastduration above zero are summed, so items whose every row has
                // zero or negative duration do not appear at all. The inner join drops
                // activeitemgroup rows that have no matching item. The two parameters bound the
                // end time as a half-open range: start inclusive, end exclusive.
                string sqlTopItems = @"select 
                        aitg.iditem, aitg.title, aitg.aliasfromtitle, 
                        ai.idparentfromitemgroup,
                        sum(ai.lastduration) as durationSum 
                    from ActiveItemGroup as ai 
                    inner join Item as aitg on ai.idItem = aitg.idItem
                    where datetime(ai.endfromsinglepart)>=@start and datetime(ai.endfromsinglepart)<@end and lastduration>0
                    group by aitg.iditem order by sum(ai.lastduration) DESC
                ";

                // The key names must match the @start and @end placeholders in the query text
                // exactly. Columns are then read by position 0 to 4, which follow the select list
                // order.
                foreach (var i in conn.Query(sqlTopItems, new KeyValuePair<string, object>("@start", start), new KeyValuePair<string, object>("@end", end)))
                {
                    // Per-row cancellation check; throwing here disposes the connection through
                    // the using blocks.
                    cancellationToken.ThrowIfCancellationRequested();
                    // IdItem uses a non-nullable conversion because the inner join guarantees a
                    // matching Item row. The parent id stays nullable. Duration is produced from
                    // the summed lastduration by the ToDuration extension.
                    yield return new SourceDbTopStatistics
                    {
                        IdItem = i[0].To<int>(),
                        Title = i[1]?.ToString(),
                        Alias = i[2]?.ToString(),
                        IdParentFromActiveItemGroup = i[3].To<int?>(),
                        Duration = i[4].ToDuration()
                    };
                }
            }
        }

        /// <summary>
        /// Builds one row per distinct group name found in itemgroup, sorted by display name. Each
        /// row combines record counts from fixed per-group subqueries, duration aggregates over
        /// activeitemgroup, and a flag for whether the name appears in activegrouping. It is
        /// private, and like the public readers it runs lazily, opening its connection on first
        /// enumeration.
        /// </summary>
        private IEnumerable<SourceDbGroupStatisticsGroup> GetAllGroupsStatistics(CancellationToken cancellationToken)
        {
            // Runs only when enumeration starts, before the connection is created.
            cancellationToken.ThrowIfCancellationRequested();
            // Kept open for the whole enumeration and closed when the iterator finishes or is
            // disposed.
            using (var context = SourceDatabaseContext.Create())
            using (SqlCeConnection conn = this.CreateConnection(cancellationToken))
            {
                string SqlGroupStatistics = @"select 
                    x.*, coalesce(ag.cachedrowcount, -1) as cachedrowcount, 
                    (CASE WHEN ag.name is null THEN 0 ELSE 1 END) as AppearsInActiveGrouping
                from (
                    select gr.groupname, GroupName.displayvalue, i.countIdsFromTableForGroup, i.countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, i.countItemsFromActiveItemGroup, 
                        (case when i.countAll is null then 0 else i.countAll end) as countAll,
	                    (case when c.groupItemCache is null then 0 else c.groupItemCache end) as groupItemCache, 
                        (case when c.minDuration is null then 0 else c.minDuration end) as minDuration, 
                        (case when c.maxDuration is null then 0 else c.maxDuration end) as maxDuration, 
	                    c.cachedGroupItemCount
	                 from (
	                    select distinct groupname as groupname,
	                    (case 
                            when groupname='artist' then 'Artist' 
                            when groupname='producer' then 'Producer' 
                            when groupname='genre' then 'Genre' 
                            when groupname='artwork' then 'Album' 
                            when groupname='channel' then 'Channel' 
                            when groupname='conversation' then 'Conversation'
                            when groupname='denied_domains' then 'Denied domains'
                            when groupname='dm_report_tag' then 'Tag'
                            when groupname='header_track' then 'Header track'
                            when groupname='hyperlink' then 'Hyperlink'
                            when groupname='partner' then 'Partner'
                            when groupname='session' then 'Session'
                            when groupname='starttime' then 'StartTime'
                            when groupname='torrent' then 'Torrent'
                            when groupname='tv_show' then 'TvShow'
                            when groupname='tv_story' then 'TvStory'
                            when groupname='web_application' then 'Application'
                            when groupname='web_domain' then 'Domain'
                            when groupname='web_page' then 'Document'
                            when groupname='web_site' then 'Site'
                            when groupname='game' then 'Game'
                            else groupname 
                        end) as displayvalue
		                from itemgroup
                    ) as GroupName
                    left join(
                        select distinct groupname as groupname, sum(records) as records from (
    	                    select distinct groupname as groupname, count(*) as records from itemgroup group by groupname
    	                    union all
    	                    select distinct groupname as groupname, count(*) as records from activeitemgroup group by groupname
                        ) i
                        group by groupname
                    ) gr on GroupName.groupname = gr.groupname
	                left join (
                        select 'artist' as groupname, (select count(idartist) from artist) as countIdsFromTableForGroup, (select count(idartist) from activeartist) as countIdsFromActiveTableForGroup, (select count(idartist) from artist) as countAll, (select COUNT(*) from activeitemgroup where idartistfromreport>'0' or idartistfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'producer' as groupname, (select count(idproducer) from producer) as countIdsFromTableForGroup, (select count(idproducer) from activeproducer) as countIdsFromActiveTableForGroup, (select count(idproducer) from producer) as countAll, (select COUNT(*) from activeitemgroup where idproducerfromreport>'0' or idproducerfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'genre' as groupname, (select count(idgenre) from genre) as countIdsFromTableForGroup, (select count(idgenre) from activegenre) as countIdsFromActiveTableForGroup, (select count(idgenre) from genre) as countAll, (select COUNT(*) from activeitemgroup where idgenrefromreport>'0' or idgenrefromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'artwork' as groupname, (select count(idartwork) from artwork) as countIdsFromTableForGroup, (select count(idartwork) from activeartwork) as countIdsFromActiveTableForGroup, (select count(idartwork) from artwork) as countAll, (select COUNT(*) from activeitemgroup where idartworkfromreport>'0' or idartworkfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'channel' as groupname, (select count(idchannel) from channel) as countIdsFromTableForGroup, (select count(idchannel) from activechannel) as countIdsFromActiveTableForGroup, (select count(idchannel) from channel) as countAll, (select COUNT(*) from activeitemgroup where idchannelfromreport>'0' or idchannelfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'conversation' as groupname, (select count(idconversation) from conversation) as countIdsFromTableForGroup, (select count(idconversation) from activeconversation) as countIdsFromActiveTableForGroup, (select count(idconversation) from conversation) as countAll,  (select COUNT(*) from activeitemgroup where idconversationfromreport>'0' or idconversationfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'denied_domains' as groupname, (select count(iddeniedDomains) from deniedDomains) as countIdsFromTableForGroup, (select count(iddeniedDomains) from activedeniedDomains) as countIdsFromActiveTableForGroup, (select count(iddeniedDomains) from deniedDomains) as countAll,  (select COUNT(*) from activeitemgroup where iddeniedDomainsfromreport>'0' or iddeniedDomainsfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'dm_report_tag' as groupname, (select count(*) from reportdatamanual as rdm INNER JOIN activeitemgroup as ai on rdm.idreport = ai.idreportreportdatamanual) as countIdsFromTableForGroup, (select count(*) from reportdatamanual as rdm INNER JOIN activeitemgroup as ai on rdm.idreport = ai.idreportreportdatamanualfromactive) as countIdsFromActiveTableForGroup, (select count(*) from reportdatamanual as rdm INNER JOIN activeitemgroup as ai on rdm.idreport = ai.idreportreportdatamanual) as countAll,  (select COUNT(*) from activeitemgroup where idreportreportdatamanual>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'header_track' as groupname, (select count(idheaderTrack) from headerTrack) as countIdsFromTableForGroup, (select count(idheaderTrack) from activeheaderTrack) as countIdsFromActiveTableForGroup, (select count(idheaderTrack) from headerTrack) as countAll,  (select COUNT(*) from activeitemgroup where idheaderTrackfromreport>'0' or idheaderTrackfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'hyperlink' as groupname, (select count(idhyperlink) from hyperlink) as countIdsFromTableForGroup, (select count(idhyperlink) from activehyperlink) as countIdsFromActiveTableForGroup, (select count(idhyperlink) from hyperlink) as countAll,  (select COUNT(*) from activeitemgroup where idhyperlinkfromreport>'0' or idhyperlinkfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'partner' as groupname, (select count(idpartner) from partner) as countIdsFromTableForGroup, (select count(idpartner) from activepartner) as countIdsFromActiveTableForGroup, (select count(idpartner) from partner) as countAll,  (select COUNT(*) from activeitemgroup where idpartnerfromreport>'0' or idpartnerfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'session' as groupname, (select count(idsession) from session) as countIdsFromTableForGroup, 0 as countIdsFromActiveTableForGroup, (select count(idsession) from session) as countAll,  (select COUNT(*) from activeitemgroup where idsessionfromreport>'0' or idsessionfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'starttime' as groupname, (select count(idstartTime) from startTime) as countIdsFromTableForGroup, (select count(idstartTime) from activestartTime) as countIdsFromActiveTableForGroup, (select count(idstartTime) from startTime) as countAll,  (select COUNT(*) from activeitemgroup where idstartTimefromreport>'0' or idstartTimefromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'torrent' as groupname, (select count(idtorrent) from torrent) as countIdsFromTableForGroup, (select count(idtorrent) from activetorrent) as countIdsFromActiveTableForGroup, (select count(idtorrent) from torrent) as countAll,  (select COUNT(*) from activeitemgroup where idtorrentfromreport>'0' or idtorrentfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'tv_show' as groupname, (select count(idtvShow) from tvShow) as countIdsFromTableForGroup, (select count(idtvShow) from activetvShow) as countIdsFromActiveTableForGroup, (select count(idtvShow) from tvShow) as countAll,  (select COUNT(*) from activeitemgroup where idtvShowfromreport>'0' or idtvShowfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'tv_story' as groupname, (select count(idtvStory) from tvStory) as countIdsFromTableForGroup, (select count(idtvStory) from activetvStory) as countIdsFromActiveTableForGroup, (select count(idtvStory) from tvStory) as countAll,  (select COUNT(*) from activeitemgroup where idtvStoryfromreport>'0' or idtvStoryfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'web_application' as groupname, (select count(idwebApplication) from webApplication) as countIdsFromTableForGroup, (select count(idwebApplication) from activewebApplication) as countIdsFromActiveTableForGroup, (select count(idwebApplication) from webApplication) as countAll,  (select COUNT(*) from activeitemgroup where idwebApplicationfromreport>'0' or idwebApplicationfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'web_domain' as groupname, (select count(idwebDomain) from webDomain) as countIdsFromTableForGroup, (select count(idwebDomain) from activewebDomain) as countIdsFromActiveTableForGroup, (select count(idwebDomain) from webDomain) as countAll,  (select COUNT(*) from activeitemgroup where idwebDomainfromreport>'0' or idwebDomainfromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'web_page' as groupname, (select count(idwebPage) from webPage) as countIdsFromTableForGroup, (select count(idwebPage) from activewebPage) as countIdsFromActiveTableForGroup, (select count(idwebPage) from webPage) as countAll,  (select COUNT(*) from activeitemgroup where idwebPagefromreport>'0' or idwebPagefromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'web_site' as groupname, (select count(idwebSite) from webSite) as countIdsFromTableForGroup, (select count(idwebSite) from activeWebSite) as countIdsFromActiveTableForGroup, (select count(idwebSite) from webSite) as countAll,  (select COUNT(*) from activeitemgroup where idwebSitefromreport>'0' or idwebSitefromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                        union all
                        select 'game' as groupname, (select count(idGame) from game) as countIdsFromTableForGroup, (select count(idGame) from activeGame) as countIdsFromActiveTableForGroup, (select count(idGame) from game) as countAll,  (select COUNT(*) from activeitemgroup where idGamefromreport>'0' or idGamefromarturl>'0') as countNotMergedItemsFromReportOrArtUrlFromActiveItemGroup, (select COUNT(*) from activeitemgroup) as countItemsFromActiveItemGroup
                    ) as i on GroupName.groupname=i.groupname
                    left join (
                        select 'artist' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idArtist as id from ( 
                                select idArtistFromReport as idArtist, sum(lastduration) as duration from activeitemgroup where idArtistFromReport>'0' group by idArtistFromReport 
                                UNION ALL 
                                select idArtistFromArtUrl as idArtist, sum(lastduration) as duration from activeitemgroup where idArtistFromArtUrl>'0' group by idArtistFromArtUrl 
                            ) as durationtable group by idArtist
                        ) as durationitemssum group by groupname
                        union all
                        select 'producer' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idProducer as id from ( 
                                select idProducerFromReport as idProducer, sum(lastduration) as duration from activeitemgroup where idProducerFromReport>'0' group by idProducerFromReport 
                                UNION ALL 
                                select idProducerFromArtUrl as idProducer, sum(lastduration) as duration from activeitemgroup where idProducerFromArtUrl>'0' group by idProducerFromArtUrl 
                            ) as durationtable group by idProducer
                        ) as durationitemssum group by groupname
                        union all
                        select 'genre' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idGenre as id from ( 
                                select idGenreFromReport as idGenre, sum(lastduration) as duration from activeitemgroup where idGenreFromReport>'0' group by idGenreFromReport 
                                UNION ALL 
                                select idGenreFromArtUrl as idGenre, sum(lastduration) as duration from activeitemgroup where idGenreFromArtUrl>'0' group by idGenreFromArtUrl 
                            ) as durationtable group by idGenre
                        ) as durationitemssum group by groupname
                        union all
                        select 'artwork' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idArtwork as id from ( 
                                select idArtworkFromReport as idArtwork, sum(lastduration) as duration from activeitemgroup where idArtworkFromReport>'0' group by idArtworkFromReport 
                                UNION ALL 
                                select idArtworkFromArtUrl as idArtwork, sum(lastduration) as duration from activeitemgroup where idArtworkFromArtUrl>'0' group by idArtworkFromArtUrl 
                            ) as durationtable group by idArtwork
                        ) as durationitemssum group by groupname
                        union all
                        select 'channel' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idChannel as id from ( 
                                select idChannelFromReport as idChannel, sum(lastduration) as duration from activeitemgroup where idChannelFromReport>'0' group by idChannelFromReport 
                                UNION ALL 
                                select idChannelFromArtUrl as idChannel, sum(lastduration) as duration from activeitemgroup where idChannelFromArtUrl>'0' group by idChannelFromArtUrl 
                            ) as durationtable group by idChannel
                        ) as durationitemssum group by groupname
                        union all
                        select 'conversation' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idConversation as id from ( 
                                select idConversationFromReport as idConversation, sum(lastduration) as duration from activeitemgroup where idConversationFromReport>'0' group by idConversationFromReport 
                                UNION ALL 
                                select idConversationFromArtUrl as idConversation, sum(lastduration) as duration from activeitemgroup where idConversationFromArtUrl>'0' group by idConversationFromArtUrl 
                            ) as durationtable group by idConversation
                        ) as durationitemssum group by groupname
                        union all
                        select 'denied_domains' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idDeniedDomains as id from ( 
                                select idDeniedDomainsFromReport as idDeniedDomains, sum(lastduration) as duration from activeitemgroup where idDeniedDomainsFromReport>'0' group by idDeniedDomainsFromReport 
                                UNION ALL 
                                select idDeniedDomainsFromArtUrl as idDeniedDomains, sum(lastduration) as duration from activeitemgroup where idDeniedDomainsFromArtUrl>'0' group by idDeniedDomainsFromArtUrl 
                            ) as durationtable group by idDeniedDomains
                        ) as durationitemssum group by groupname
                        union all
                        select 'dm_report_tag' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idReportreportDataManual as id from ( 
                                select idReportreportDataManual as idReportreportDataManual, sum(lastduration) as duration from activeitemgroup where idReportreportDataManual>'0' group by idReportreportDataManual 
                            ) as durationtable group by idReportreportDataManual
                        ) as durationitemssum group by groupname
                        union all
                        select 'header_track' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idHeaderTrack as id from ( 
                                select idHeaderTrackFromReport as idHeaderTrack, sum(lastduration) as duration from activeitemgroup where idHeaderTrackFromReport>'0' group by idHeaderTrackFromReport 
                                UNION ALL 
                                select idHeaderTrackFromArtUrl as idHeaderTrack, sum(lastduration) as duration from activeitemgroup where idHeaderTrackFromArtUrl>'0' group by idHeaderTrackFromArtUrl 
                            ) as durationtable group by idHeaderTrack
                        ) as durationitemssum group by groupname
                        union all
                        select 'hyperlink' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idHyperlink as id from ( 
                                select idHyperlinkFromReport as idHyperlink, sum(lastduration) as duration from activeitemgroup where idHyperlinkFromReport>'0' group by idHyperlinkFromReport 
                                UNION ALL 
                                select idHyperlinkFromArtUrl as idHyperlink, sum(lastduration) as duration from activeitemgroup where idHyperlinkFromArtUrl>'0' group by idHyperlinkFromArtUrl 
                            ) as durationtable group by idHyperlink
                        ) as durationitemssum group by groupname
                        union all
                        select 'partner' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idPartner as id from ( 
                                select idPartnerFromReport as idPartner, sum(lastduration) as duration from activeitemgroup where idPartnerFromReport>'0' group by idPartnerFromReport 
                                UNION ALL 
                                select idPartnerFromArtUrl as idPartner, sum(lastduration) as duration from activeitemgroup where idPartnerFromArtUrl>'0' group by idPartnerFromArtUrl 
                            ) as durationtable group by idPartner
                        ) as durationitemssum group by groupname
                        union all
                        select 'session' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idSession as id from ( 
                                select idSessionFromReport as idSession, sum(lastduration) as duration from activeitemgroup where idSessionFromReport>'0' group by idSessionFromReport 
                                UNION ALL 
                                select idSessionFromArtUrl as idSession, sum(lastduration) as duration from activeitemgroup where idSessionFromArtUrl>'0' group by idSessionFromArtUrl 
                            ) as durationtable group by idSession
                        ) as durationitemssum group by groupname
                        union all
                        select 'starttime' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idStartTime as id from ( 
                                select idStartTimeFromReport as idStartTime, sum(lastduration) as duration from activeitemgroup where idStartTimeFromReport>'0' group by idStartTimeFromReport 
                                UNION ALL 
                                select idStartTimeFromArtUrl as idStartTime, sum(lastduration) as duration from activeitemgroup where idStartTimeFromArtUrl>'0' group by idStartTimeFromArtUrl 
                            ) as durationtable group by idStartTime
                        ) as durationitemssum group by groupname
                        union all
                        select 'torrent' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idTorrent as id from ( 
                                select idTorrentFromReport as idTorrent, sum(lastduration) as duration from activeitemgroup where idTorrentFromReport>'0' group by idTorrentFromReport 
                                UNION ALL 
                                select idTorrentFromArtUrl as idTorrent, sum(lastduration) as duration from activeitemgroup where idTorrentFromArtUrl>'0' group by idTorrentFromArtUrl 
                            ) as durationtable group by idTorrent
                        ) as durationitemssum group by groupname
                        union all
                        select 'tv_show' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idTvShow as id from ( 
                                select idTvShowFromReport as idTvShow, sum(lastduration) as duration from activeitemgroup where idTvShowFromReport>'0' group by idTvShowFromReport 
                                UNION ALL 
                                select idTvShowFromArtUrl as idTvShow, sum(lastduration) as duration from activeitemgroup where idTvShowFromArtUrl>'0' group by idTvShowFromArtUrl 
                            ) as durationtable group by idTvShow
                        ) as durationitemssum group by groupname
                        union all
                        select 'tv_story' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idTvStory as id from ( 
                                select idTvStoryFromReport as idTvStory, sum(lastduration) as duration from activeitemgroup where idTvStoryFromReport>'0' group by idTvStoryFromReport 
                                UNION ALL 
                                select idTvStoryFromArtUrl as idTvStory, sum(lastduration) as duration from activeitemgroup where idTvStoryFromArtUrl>'0' group by idTvStoryFromArtUrl 
                            ) as durationtable group by idTvStory
                        ) as durationitemssum group by groupname
                        union all
                        select 'web_application' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idWebApplication as id from ( 
                                select idWebApplicationFromReport as idWebApplication, sum(lastduration) as duration from activeitemgroup where idWebApplicationFromReport>'0' group by idWebApplicationFromReport 
                                UNION ALL 
                                select idWebApplicationFromArtUrl as idWebApplication, sum(lastduration) as duration from activeitemgroup where idWebApplicationFromArtUrl>'0' group by idWebApplicationFromArtUrl 
                            ) as durationtable group by idWebApplication
                        ) as durationitemssum group by groupname
                        union all
                        select 'web_domain' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idWebDomain as id from ( 
                                select idWebDomainFromReport as idWebDomain, sum(lastduration) as duration from activeitemgroup where idWebDomainFromReport>'0' group by idWebDomainFromReport 
                                UNION ALL 
                                select idWebDomainFromArtUrl as idWebDomain, sum(lastduration) as duration from activeitemgroup where idWebDomainFromArtUrl>'0' group by idWebDomainFromArtUrl 
                            ) as durationtable group by idWebDomain
                        ) as durationitemssum group by groupname
                        union all
                        select 'web_page' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idWebPage as id from ( 
                                select idWebPageFromReport as idWebPage, sum(lastduration) as duration from activeitemgroup where idWebPageFromReport>'0' group by idWebPageFromReport 
                                UNION ALL 
                                select idWebPageFromArtUrl as idWebPage, sum(lastduration) as duration from activeitemgroup where idWebPageFromArtUrl>'0' group by idWebPageFromArtUrl 
                            ) as durationtable group by idWebPage
                        ) as durationitemssum group by groupname
                        union all
                        select 'web_site' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idWebSite as id from ( 
                                select idWebSiteFromReport as idWebSite, sum(lastduration) as duration from activeitemgroup where idWebSiteFromReport>'0' group by idWebSiteFromReport 
                                UNION ALL 
                                select idWebSiteFromArtUrl as idWebSite, sum(lastduration) as duration from activeitemgroup where idWebSiteFromArtUrl>'0' group by idWebSiteFromArtUrl 
                            ) as durationtable group by idWebSite
                        ) as durationitemssum group by groupname
                        union all
                        select 'game' as groupname, min(durationsum) as minDuration, max(durationsum) as maxDuration, count(*) as cachedGroupItemCount, sum(durationsum) as groupItemCache from (
                            select sum(durationtable.duration) as durationsum,  idGame as id from ( 
                                select idGameFromReport as idGame, sum(lastduration) as duration from activeitemgroup where idGameFromReport>'0' group by idGameFromReport 
                                UNION ALL 
                                select idGameFromArtUrl as idGame, sum(lastduration) as duration from activeitemgroup where idGameFromArtUrl>'0' group by idGameFromArtUrl 
                            ) as durationtable group by idGame
                        ) as durationitemssum group by groupname
                    ) as c on GroupName.groupname=c.groupname
                ) as x left join (
                        select distinct name from activegrouping
                    ) as ag on x.groupname=ag.name
                    order by x.displayvalue";
                // Each row is read by the column-name constants on SourceDbGroupStatisticsGroup
                // rather than by position. Those constants must name the aliases this query
                // produces, so renaming an alias in the SQL requires changing the matching
                // constant.
                foreach (var i in conn.Query(SqlGroupStatistics))
                {
                    // Checked before every row so a cancelled migration stops between groups and
                    // releases the connection.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Counts convert with To<int>(), and the three duration columns go through
                    // ToDuration. A group outside the 21 known names reaches these conversions
                    // with nulls in several count columns, because no i or c row matched it.
                    // GroupName and DisplayName use the null-conditional, so a null value gives a
                    // null string instead of an exception.
                    yield return new SourceDbGroupStatisticsGroup
                    {
                        GroupName = i[SourceDbGroupStatisticsGroup.COLUMN_GROUPNAME]?.ToString(),
                        DisplayName = i[SourceDbGroupStatisticsGroup.COLUMN_DISPLAYVALUE]?.ToString(),

                        IdsFromTable = i[SourceDbGroupStatisticsGroup.COLUMN_COUNTIDSFROMTABLEFORGROUP].To<int>(),
                        NotMergedItems = i[SourceDbGroupStatisticsGroup.COLUMN_COUNTNOTMERGEDITEMSFROMREPORTORARTURLFROMACTIVEITEMGROUP].To<int>(),
                        ItemsCount = i[SourceDbGroupStatisticsGroup.COLUMN_COUNTITEMSFROMACTIVEITEMGROUP].To<int>(),

                        AllIdsFromTable = i[SourceDbGroupStatisticsGroup.COLUMN_COUNTALL].To<int>(),

                        GroupItemCache = i[SourceDbGroupStatisticsGroup.COLUMN_GROUPITEMCACHE].ToDuration(),
                        MinDuration = i[SourceDbGroupStatisticsGroup.COLUMN_MINDURATION].ToDuration(),
                        MaxDuration = i[SourceDbGroupStatisticsGroup.COLUMN_MAXDURATION].ToDuration(),

                        CacheRows = i[SourceDbGroupStatisticsGroup.COLUMN_CACHEDROWCOUNT].To<int>(),
                        CachedGroupItemCount = i[SourceDbGroupStatisticsGroup.COLUMN_CACHEDGROUPITEMCOUNT].To<int>(),
                        AppearsInActiveGrouping = i[SourceDbGroupStatisticsGroup.COLUMN_APPEARSINACTIVEGROUPING].To<int>()
                    };
                }
            }
        }
    }
}
