/*
 * Converts tag source instances and their caches, read from the source database, into target
 * documents for migration. CreateTagSourceInstanceDocuments streams the source instances, parses
 * each one's serialized settings, lets kind-specific helpers rewrite or drop calendar-event and
 * browser-url instances, and pairs each remaining instance's source id with a new target document.
 * CreateTagSourceInstanceCacheDocuments walks a map from source instance ids to migrated ids,
 * looks up each source instance's cache, and emits a tag combination list under the migrated id.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
	public static class TagSourceHelper
	{
		public static System.Tuple<int, TagSourceInstanceDocument>[] CreateTagSourceInstanceDocuments(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			// The chain is lazy: nothing is read or parsed until ToArray on the next line
			// enumerates it, and each document passes through WithSettings before WhereNotDeleted
			// sees it.
			IEnumerable<SourceTagSourceInstanceDocument> sourceTagSourceInstanceDocuments = sourceDatabaseReader.GetTagSourceInstanceDocuments(cancellationToken).Select(WithSettings).WhereNotDeleted(sourceDatabaseReader, migrationInfo, cancellationToken);
			// The source DocumentId is kept beside each new document so the caller can relate it
			// back to its source row.
			return sourceTagSourceInstanceDocuments.Select((SourceTagSourceInstanceDocument s) => new System.Tuple<int, TagSourceInstanceDocument>(s.DocumentId, TagSourceHelper.CreateTagSourceInstanceDocument(s))).ToArray();
		}

		public static TagCombinationListDto[] CreateTagSourceInstanceCacheDocuments(SourceDatabaseReader sourceDatabaseReader, Dictionary<int, int> migratedTagSourceInstanceIdMap, CancellationToken cancellationToken)
		{
			SourceTagSourceInstanceCacheDocument[] sourceDocuments = sourceDatabaseReader.GetTagSourceInstanceCacheDocuments(cancellationToken).ToArray();
			// Output order follows the map's enumeration order, not the order of the cache
			// documents.
			IEnumerable<TagCombinationListDto> tagCombinationListDtos = migratedTagSourceInstanceIdMap.Select(delegate (KeyValuePair<int, int> m)
			{
				// This is a linear search per map entry. If several cache documents share an
				// instance id, the first one wins; if none match, the result is null.
				SourceTagSourceInstanceCacheDocument tagSourceInstanceCacheDocument = sourceDocuments.FirstOrDefault((SourceTagSourceInstanceCacheDocument s) => s.TagSourceInstanceId == m.Key);
				return TagSourceHelper.CreateTagSourceInstanceCacheDocument(tagSourceInstanceCacheDocument, m.Value);
			}).ToArray();
			// Removes entries for instances that had no cache document.
			return tagCombinationListDtos.Where((TagCombinationListDto s) => s != null).ToArray();
		}

		/// <summary>
		/// Dispatches on ServiceProviderId. Calendar-event and browser-url instances go to their
		/// helpers, and a null result drops the instance. Every other kind passes through
		/// unchanged.
		/// </summary>
		private static IEnumerable<SourceTagSourceInstanceDocument> WhereNotDeleted(this IEnumerable<SourceTagSourceInstanceDocument> sourceEntities, SourceDatabaseReader sourceReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
		{
			using (IEnumerator<SourceTagSourceInstanceDocument> enumerator = sourceEntities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SourceTagSourceInstanceDocument sourceEntity = enumerator.Current;
					string serviceProviderId = sourceEntity.ServiceProviderId;
					SourceTagSourceInstanceDocument sourceTagSourceInstanceDocument;
					if (serviceProviderId == "CalendarEventTagSource")
					{
						sourceTagSourceInstanceDocument = ServerTagsHelper.MigrateDocument(sourceEntity, migrationInfo);
					}
					else if (serviceProviderId == "BrowserUrlTagSource")
					{
						sourceTagSourceInstanceDocument = FreshBooksHelper.MigrateDocument(sourceEntity, sourceReader, cancellationToken);
					}
					else
					{
						sourceTagSourceInstanceDocument = sourceEntity;
					}
					if (sourceTagSourceInstanceDocument != null)
					{
						yield return sourceTagSourceInstanceDocument;
					}
				}
			}
		}

		private static TagSourceInstanceDocument CreateTagSourceInstanceDocument(SourceTagSourceInstanceDocument s)
		{
			TagSourceInstanceDocument tagSourceInstanceDocument = new TagSourceInstanceDocument();
			tagSourceInstanceDocument.ServiceProviderId = s.ServiceProviderId;
			tagSourceInstanceDocument.Name = s.Name;
			tagSourceInstanceDocument.StartingTags = s.StartingTags;
			tagSourceInstanceDocument.IsApprovedTagSource = s.IsApprovedTagSource;
			// The cast holds for other kinds, whose settings WithSettings parsed as ExpandoObject.
			// For the two typed kinds it holds only if Settings is an ExpandoObject or null by
			// now; otherwise it throws InvalidCastException.
			tagSourceInstanceDocument.Settings = (ExpandoObject)s.Settings;
			return tagSourceInstanceDocument;
		}

		/// <summary>
		/// Parses the settings once: into the type the kind's handler casts them to, else untyped.
		/// </summary>
		private static SourceTagSourceInstanceDocument WithSettings(SourceTagSourceInstanceDocument s)
		{
			string text = s.SerializedSettings;
			// A null SerializedSettings is replaced with an empty string before it is deserialized.
			if (text == null)
			{
				text = string.Empty;
			}
			// For example, "CalendarEventTagSource" parses into SourceServerTagSourceSettings, the
			// kind handled by ServerTagsHelper in WhereNotDeleted.
			System.Type type = s.ServiceProviderId == "CalendarEventTagSource" ? typeof(SourceServerTagSourceSettings) : s.ServiceProviderId == "BrowserUrlTagSource" ? typeof(SourceFreshBooksTagSourceSettings) : typeof(ExpandoObject);
			// The passed instance is changed in place and then returned.
			s.Settings = JsonConvert.DeserializeObject(text, type, JsonSettingsProvider.GetSettings());
			return s;
		}

		private static TagCombinationListDto CreateTagSourceInstanceCacheDocument(SourceTagSourceInstanceCacheDocument sourceEntity, int targetId)
		{
			// No cache for this instance; the caller filters the null out.
			if (sourceEntity == null)
			{
				return null;
			}
			return new TagCombinationListDto
			{
				TagCombinationListId = targetId,
				TagCombinations = sourceEntity.Tags.Select((SourceTagSourceItem s) => new TagCombinationDto(s.Tags, s.Notes)).ToArray(),
				CacheTimestamp = sourceEntity.Timestamp
			};
		}
	}
}
