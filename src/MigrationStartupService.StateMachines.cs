/*
 * Provides the helpers and stored state for migrating source timelines into target timelines and
 * change logs. CachedDelegates offers small accessors that read group and folder ids and pick
 * ordering values for timelines. TimelineMigrationStateMachine and ChangeLogMigrationStateMachine
 * keep an async method's locals, awaiters and builder across its awaits. One produces an array of
 * (source, target, view) timeline triples, and the other produces a change log with its entity
 * keys. TimelineMigrationContext gathers one timeline's changes through ApplyChange. ExecuteAsync
 * then passes them to MigrateChangeLogsInParallel and folds the returned counts back into the
 * context.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using Oblatix.ManicTime.Shared.SystemInformation;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

internal partial class MigrationStartupService : IStartupService
{
	internal sealed partial class CachedDelegates
	{
		/// <summary>
		/// Unwraps the activity's group id with .Value, so an activity without a group throws
		/// InvalidOperationException here instead of yielding a default.
		/// </summary>
		internal int GetGroupId(SourceActivity activity)
		{
			return activity.GroupId.Value;
		}

		/// <summary>
		/// Returns the list's GroupIds sequence itself, with no filtering, so callers see whatever
		/// that property yields.
		/// </summary>
		internal IEnumerable<int> EnumerateGroupIds(SourceGroupList groupList)
		{
			return groupList.GroupIds;
		}

		/// <summary>
		/// Pairs with GetFolderId: callers can test a group here first, because GetFolderId
		/// unwraps the same folder id and throws when the group has none.
		/// </summary>
		internal bool HasFolder(SourceGroup group)
		{
			return group.FolderId.HasValue;
		}

		internal int GetFolderId(SourceGroup group)
		{
			// Throws InvalidOperationException when the group has no folder, so call HasFolder
			// first for groups that may lack one.
			return group.FolderId.Value;
		}

		/// <summary>
		/// Returns one of two embedded integers depending on whether the timeline's source type name
		/// matches a fixed string resource; a match selects index 0, anything else index 4.
		/// </summary>
		internal int GetSourceTypeOrder(SourceTimeline timeline)
		{
			if (!ChangeLogSchemaChecker.AreEqual(timeline.SourceTypeName, StringResourceLoader.LookupString(13165)))
			{
				return EmbeddedData.GetInt(4);
			}
			return EmbeddedData.GetInt(0);
		}

		/// <summary>
		/// Same two-way choice as GetSourceTypeOrder, but the timeline's type name is compared
		/// with the schema name built for the Application change log schema.
		/// </summary>
		internal int GetSchemaOrder(SourceTimeline timeline)
		{
			// The expected schema name is rebuilt from ChangeLogSchemas.Application on every call
			// rather than stored.
			if (!ChangeLogSchemaChecker.AreEqual(timeline.TypeName, SchemaNameProvider.GetName(SchemaNameFactory.GetSchemaInfo(ChangeLogSchemas.Application))))
			{
				return EmbeddedData.GetInt(4);
			}
			return EmbeddedData.GetInt(0);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct TimelineMigrationStateMachine
	{
		/// <summary>
		/// Marks the resume position of the async method; the awaiter fields below hold the pending
		/// operation for the await at that position.
		/// </summary>
		public int state;

		public AsyncTaskMethodBuilder<Tuple<SourceTimeline, Timeline, ViewTimeline>[]> builder;

		public MigrationStartupService migrator;

		public CancellationToken cancellationToken;

		private MigrationCursor cursor;

		private MigrationWriter writer;

		public MigrationInfo migrationInfo;

		private IDisposable migrateDatabaseTransaction;

		private SystemEnvironment systemEnvironment;

		private List<Tuple<SourceTimeline, Timeline, ViewTimeline>> listOfAllMigratedTimelines;

		private SourceTimeline[] sourceTimelines;

		private Dictionary<SourceTimeline, int> activityCounts;

		/// <summary>
		/// Loop counter and flag kept as fields so their values survive a suspension partway
		/// through the timeline loop.
		/// </summary>
		private int keepTracking;

		private int i;

		private Dictionary<int, int> timelineTimerDurationChanges;

		private ConfiguredTaskAwaitable<DeviceInfo>.ConfiguredTaskAwaiter deviceInfoAwaiter;

		private IEnumerator<SourceTimeline> sourceTimelineEnumerator;

		private Timeline timeline;

		private Tuple<ChangeLog, EntityKeyItem[]> lastChangeLog;

		private ViewTimeline viewTimeline;

		private ConfiguredTaskAwaitable<Timeline>.ConfiguredTaskAwaiter timelineAwaiter;

		private IDatabaseTransaction migrationTransaction;

		private ConfiguredTaskAwaitable<IDatabaseTransaction>.ConfiguredTaskAwaiter transactionAwaiter;

		private ConfiguredTaskAwaitable<ViewTimeline>.ConfiguredTaskAwaiter viewTimelineAwaiter;

		private TaskAwaiter<Tuple<ChangeLog, EntityKeyItem[]>> changeLogAwaiter;

		private IDisposable readBackupTransaction;

		private ConfiguredTaskAwaitable<ChangeLogIndex>.ConfiguredTaskAwaiter changeLogIndexAwaiter;

		private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

		[DebuggerHidden]
		public void SetStateMachine(IAsyncStateMachine stateMachine)
		{
			// Forwards to the builder so the boxed copy of this struct becomes the one resumed
			// after each await.
			builder.SetStateMachine(stateMachine);
		}
	}

	/// <summary>
	/// Holds per-timeline state shared between ApplyChange, which fills the queue and key list, and
	/// ExecuteAsync, which drains the queue; all fields must be assigned before either method runs.
	/// </summary>
	internal sealed class TimelineMigrationContext
	{
		public Timeline timeline;

		public MigrationStartupService migrator;

		public IDatabaseTransaction transaction;

		public CancellationToken cancellationToken;

		/// <summary>
		/// ApplyChange enqueues changes here and MigrateChangeLogsInParallel receives the same
		/// queue to consume them.
		/// </summary>
		public ConcurrentQueue<Change> changeQueue;

		public List<EntityKeyItem> entityKeys;

		/// <summary>
		/// Passed into each parallel migration call and replaced by Item1 of its result.
		/// </summary>
		public int changeCount;

		public SqlChangeLog changeLog;

		/// <summary>
		/// Running total grown by Item2 of each call; for example, 100 plus a result of (7, 25)
		/// gives 125, which is then reported to progressCallback.
		/// </summary>
		public int totalCount;

		public Action<long> progressCallback;

		public Func<Task> flushAsync;

		public TimelineMigrationContext()
		{
		}

		internal void ApplyChange(Change change)
		{
			changeQueue.Enqueue(change);
			// Ordinal, case-sensitive comparison, so only an exact match with EntityTypes.Activity
			// produces an entity key, while every change is still queued.
			if (string.Equals(change.EntityType, EntityTypes.Activity))
			{
				// The schema is looked up from the timeline's SchemaName on each activity change,
				// so timeline must be set and must have a schema name that resolves.
				entityKeys.Add(BuildEntityKey(change, ChangeLogSchemas.Get(timeline.SchemaName)));
			}
		}

		internal async Task ExecuteAsync()
		{
			// The using block disposes this scope even when the awaited migration throws or is
			// cancelled.
			using (DisposableFactory.Create(StringResourceLoader.LookupString(12452), null))
			{
				// With ConfigureAwait(false), the code after the await may run on a pool thread,
				// and the context's fields are then written without any locking.
				Tuple<int, int> result = await migrator.MigrateChangeLogsInParallel(changeCount, changeQueue, changeLog.ChangesPerDocument, false, transaction, changeLog.Key, cancellationToken).ConfigureAwait(false);
				changeCount = result.Item1;
				totalCount += result.Item2;
				// Called with the accumulated total rather than the count from this call alone,
				// and it must be non-null.
				progressCallback(totalCount);
			}
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct ChangeLogMigrationStateMachine
	{
		public int state;

		public AsyncTaskMethodBuilder<Tuple<ChangeLog, EntityKeyItem[]>> builder;

		public Timeline timeline;

		public MigrationStartupService migrator;

		public IDatabaseTransaction transaction;

		public CancellationToken cancellationToken;

		public int activityIndex;

		public int groupIndex;

		private TimelineMigrationContext context;

		public SourceTimeline sourceTimeline;

		public Dictionary<int, int> entityIdMap;

		private IDisposable disposable;

		private Dictionary<int, int> activityIdMap;

		private Dictionary<int, int> changeIdMap;

		private Dictionary<int, int> entityIdMap2;

		private Dictionary<int, string> nameMap;

		private Dictionary<string, int> nameToIdMap;

		private Dictionary<string, int> entityIdByName;

		private Action<Change> changeAction;

		private RandomSequence firstSequence;

		private RandomSequence lastSequence;

		private int counter;

		private IDisposable activityScope;

		private ConfiguredTaskAwaitable<SqlChangeLog>.ConfiguredTaskAwaiter awaiter;

		/// <summary>
		/// Activities are read in arrays, and batchScope holds a scope for the batch currently
		/// being handled.
		/// </summary>
		private IEnumerator<SourceActivity[]> activityBatches;

		private IDisposable batchScope;

		private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter2;

		private ConfiguredTaskAwaitable<Tuple<int, int>>.ConfiguredTaskAwaiter awaiter3;
	}
}
