/*
 * Copies one user's data from a password-protected source database into the target SQL storage,
 * running as a startup service. StartAsync runs fixed steps in order: global settings and the
 * environment document, then the dynamic settings and other settings stores, then timelines,
 * timesheets and recent searches. The same MigrationInfo instance goes to every step that takes
 * one, so later steps see what earlier ones recorded in it. Timeline conversion reads source
 * activities in batches while the previous batch is written on a background task, and the two
 * sides share a concurrent queue of changes. Folders, groups and group lists are emitted as
 * changes once each, before the first activity that needs them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.StartupServices;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource;
using CyveTor.Client.Win.Migrator.Infrastructure;
using Shared.Storage;
using Shared.Storage.AppSettings;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DocumentDb.Sql;
using Shared.Storage.QuickBooksSettings;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timesheets;
using Oblatix.CyveTor.Plugins.Timelines.ComputerUsage;
using Oblatix.CyveTor.Plugins.Timelines.Documents;

internal partial class MigrationStartupService : IStartupService
{
	private readonly TargetCoreDatabase coreDatabase;
	private readonly IDeviceInfoReader deviceInfoReader;
	/// <summary>
	/// Opened in the constructor from the StorageProvider and ConnectionString global settings;
	/// every timeline write and the environment document go through transactions begun on it.
	/// </summary>
	private readonly ISqlDatabase targetDatabase;

	private readonly ITimelineService timelineService;
	private readonly IChangeLogEntityKeyIndexDatabase timelinesIndexesDatabase;
	private readonly GlobalAppSettings globalAppSettings;
	private readonly ProgressReport progressReporter;
	private readonly StatisticsDatabase statisticsDatabase;
	private readonly TimesheetDatabase timesheetsDatabase;
	private readonly LastActiveTagDatabase lastActiveTagDatabase;
	private readonly RecentSearchesDatabase recentSearchesDatabase;
	private readonly QuickBooksSettingsDatabase quickBooksSettingsDatabase;
	private readonly SettingsDatabase settingsDatabase;
	private readonly TagSourceInstanceDatabase tagSourceInstanceDatabase;
	private readonly TagCombinationListDatabase tagCombinationListDatabase;
	private readonly ITextMapper textMapper;

	/// <summary>
	/// Built from the configured source path and password, and shared by every step as its only
	/// read path into the source data.
	/// </summary>
	private readonly SourceDatabaseReader sourceCoreDatabaseReader;

	/// <summary>
	/// Evaluates to 95.0, the part of the progress range that all timelines share;
	/// BuildTimelineChanges gives each timeline a slice of it in proportion to its activity count.
	/// </summary>
	private const double Percentage = 100.0 * 95 / 100;

	public MigrationStartupService(
		MigrateConfiguration migrateConfiguration,
		SqliteSqlDatabaseProvider databaseProvider,
		TargetCoreDatabase coreDatabase,
		IDeviceInfoReader deviceInfoReader,
		ITimelineService timelineService,
		IChangeLogEntityKeyIndexDatabase timelinesIndexesDatabase,
		GlobalAppSettings globalAppSettings,
		ProgressReport progressReporter,
		StatisticsDatabase statisticsDatabase,
		TimesheetDatabase timesheetsDatabase,
		LastActiveTagDatabase lastActiveTagDatabase,
		RecentSearchesDatabase recentSearchesDatabase,
		QuickBooksSettingsDatabase quickBooksSettingsDatabase,
		SettingsDatabase settingsDatabase,
		TagSourceInstanceDatabase tagSourceInstanceDatabase,
		TagCombinationListDatabase tagCombinationListDatabase,
		ITextMapper textMapper)
	{
		this.coreDatabase = coreDatabase;
		this.deviceInfoReader = deviceInfoReader;
		this.timelineService = timelineService;
		this.timelinesIndexesDatabase = timelinesIndexesDatabase;
		this.globalAppSettings = globalAppSettings;
		this.progressReporter = progressReporter;
		this.statisticsDatabase = statisticsDatabase;
		this.timesheetsDatabase = timesheetsDatabase;
		this.lastActiveTagDatabase = lastActiveTagDatabase;
		this.recentSearchesDatabase = recentSearchesDatabase;
		this.quickBooksSettingsDatabase = quickBooksSettingsDatabase;
		this.settingsDatabase = settingsDatabase;
		this.tagSourceInstanceDatabase = tagSourceInstanceDatabase;
		this.tagCombinationListDatabase = tagCombinationListDatabase;
		this.textMapper = textMapper;
		// The connection info is built from global settings at construction, so a DataFolder
		// change written later by UpdateGlobalSettings does not alter this connection.
		this.targetDatabase = databaseProvider.Get(new SqlConnectionInfo(globalAppSettings.Get<string>("StorageProvider"), globalAppSettings.Get<string>("ConnectionString"), null));
		this.sourceCoreDatabaseReader = new SourceDatabaseReader(migrateConfiguration.SourceDatabasePath, migrateConfiguration.DatabasePassword);
	}

	/// <summary>
	/// Steps run one after another and each awaits the previous one. An exception from any step
	/// ends the method before MigrationResult.Completed is set and completion is reported.
	/// </summary>
	public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
	{
		// MigrateClientInfo records the primary server in this object, and it is passed on to the
		// tag source, timesheet and recent search steps.
		var migrationInfo = new MigrationInfo();

		await UpdateGlobalSettings(cancellationToken).ConfigureAwait(false);
		await MigrateSettings(migrationInfo, cancellationToken).ConfigureAwait(false);
		await MigrateTimelines(migrationInfo, cancellationToken).ConfigureAwait(false);
		await MigrateTimesheets(migrationInfo, cancellationToken).ConfigureAwait(false);
		await MigrateRecentSearches(migrationInfo, cancellationToken).ConfigureAwait(false);

		// Reached only when every step above has finished without throwing.
		MigrationResult.Completed = true;
		progressReporter.ReportCompleted();

		return StartupServiceStartResult.Success;
	}

	/// <summary>
	/// Points the DataFolder global setting at the source instance when needed, then creates the
	/// environment document keyed by the source database id.
	/// </summary>
	private async Task UpdateGlobalSettings(CancellationToken cancellationToken)
	{
		using (MeasureOperation("Global settings"))
		{
			var databaseSettings = sourceCoreDatabaseReader.GetDatabaseSettings(cancellationToken);

			// With no source settings, no DataFolder change is made and no environment document is
			// created.
			if (databaseSettings == null)
			{
				Log("Source database settings were not found");
				return;
			}

			// An empty instance name skips the DataFolder update but still creates the environment
			// document below.
			if (!string.IsNullOrEmpty(databaseSettings.InstanceName))
			{
				bool? isDefaultDataFolder = databaseSettings.IsDefaultInstanceName;

				// DataFolder is written when the source says explicitly that it is not the default
				// instance, or, when that is unknown (null), only if the name differs from the
				// current data folder; true never triggers a write.
				if (isDefaultDataFolder == false || (isDefaultDataFolder == null && databaseSettings.InstanceName != SystemEnvironment.Current.DataFolder))
				{
					// Waits with no time limit to acquire the settings updater; the token is
					// applied only to the save.
					using (var updater = await globalAppSettings.BeginUpdateAsync(Timeout.InfiniteTimeSpan).ConfigureAwait(false))
					{
						updater.Set("DataFolder", databaseSettings.InstanceName);
						await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
					}
				}
			}

			// The document gets its own transaction, committed at once and independent of the
			// timeline transactions.
			using (var transaction = await targetDatabase.BeginTransaction(cancellationToken).ConfigureAwait(false))
			{
				await coreDatabase.CreateEnvironmentDocumentAsync(transaction, databaseSettings.DatabaseId, cancellationToken).ConfigureAwait(false);
				transaction.Commit();
			}
		}
	}

	/// <summary>
	/// Converts one source timeline into change batches in the target change log and returns the
	/// updated change log with key items for every non-activity change. Returns null when the
	/// timeline has no activities, so even its folders and groups are not written then.
	/// </summary>
	private async Task<Tuple<ChangeLog, EntityKeyItem[]>> BuildTimelineChanges(
		IDatabaseTransaction transaction,
		SourceTimeline sourceTimeline,
		Timeline timeline,
		int activitiesCount,
		int totalActivitiesCount,
		Dictionary<int, int> activitiesMap,
		CancellationToken cancellationToken)
	{
		using (MeasureOperation("Timeline"))
		{
			Log("Migrating timeline: {0}", timeline.Schema.Key);

			if (activitiesCount == 0)
			{
				return null;
			}

			// The slice of the 95% range is proportional to this timeline's share of all
			// activities: 200 of 1000 activities gives 95 * 200 / 1000 = 19 points.
			Action<long> reportProgress = progressReporter.GetReporter(activitiesCount, Percentage * activitiesCount / totalActivitiesCount);

			var changeLog = await coreDatabase.GetChangeLogAsync(transaction, timeline.Id, cancellationToken).ConfigureAwait(false);

			// These maps run from source ids or keys to target change ids and live for the whole
			// timeline, so an entity emitted for an earlier batch is reused rather than emitted
			// again.
			var foldersMap = new Dictionary<int, int>();
			var groupsMap = new Dictionary<int, int>();
			var groupListsMap = new Dictionary<int, int>();
			var groupsByKeyMap = new Dictionary<int, string>();
			// Concurrent because collectChange enqueues on the reading thread while writeChanges
			// dequeues on a thread-pool task.
			var changesQueue = new ConcurrentQueue<Change>();
			var entityIdsByExternalKeyMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			var groupListIdsByKeyMap = new Dictionary<string, int>();
			int lastBatchId = 0;
			int migratedActivities = 0;
			var entityKeyItems = new List<EntityKeyItem>();

			// Activities are excluded from entityKeyItems; folders, groups and group lists get an
			// entry, which is null when their schema entity has no key name.
			Action<Change> collectChange = change =>
			{
				changesQueue.Enqueue(change);

				if (change.EntityType != EntityTypes.Activity)
				{
					entityKeyItems.Add(CreateEntityKeyItem(change, timeline.Schema));
				}
			};

			// Fixed folders or groups for the schema come first, so activities that reference them
			// find them already mapped.
			var changes = MigrateChanges(sourceTimeline.TypeName, timeline.Schema, foldersMap, groupsMap, groupsByKeyMap, entityIdsByExternalKeyMap, cancellationToken);

			// firstSortKey keeps the first sort key seen across all three sources, lastSortKey the
			// latest, and lastId the highest change id.
			var firstSortKey = changes.FirstOrDefault()?.SortKey;
			var lastSortKey = changes.LastOrDefault()?.SortKey;
			int lastId = changes.Any() ? changes.Max(c => c.Id) : 0;

			EnumerableHelper.Each(changes, collectChange);

			// lastSortKey and lastId are passed on so cache folder changes continue the sort
			// sequence and numbering after the fixed changes.
			var cacheChanges = MigrateCacheChanges(sourceTimeline.TypeName, sourceTimeline.TimelineId, foldersMap, lastSortKey, lastId, cancellationToken);

			firstSortKey = firstSortKey ?? cacheChanges.FirstOrDefault()?.SortKey;
			lastSortKey = cacheChanges.LastOrDefault()?.SortKey ?? lastSortKey;
			lastId = cacheChanges.Any() ? cacheChanges.Max(c => c.Id) : lastId;

			EnumerableHelper.Each(cacheChanges, collectChange);

			// Runs off the reading thread. It updates lastBatchId and migratedActivities without
			// locking, which holds only because at most one write task runs at a time and the next
			// starts only after the previous one is awaited.
			Func<Task> writeChanges = async () =>
			{
				using (MeasureOperation("Write changes"))
				{
					var result = await WriteChanges(transaction, changesQueue, lastBatchId, changeLog.BatchSize, changeLog.ChangeLog.Name, false, cancellationToken).ConfigureAwait(false);

					// The next write numbers its batches from here, so batch ids stay consecutive
					// across calls.
					lastBatchId = result.Item1;
					migratedActivities += result.Item2;
					reportProgress(migratedActivities);
				}
			};

			Task writeTask = null;
			// Timing scope for reading, disposed once a batch arrives and reopened after the write
			// is started, so reading and converting are timed apart.
			IDisposable readLifetime = MeasureOperation("Read activities");

			try
			{
				// Batches are pulled lazily from the reader, so reading and converting the next
				// batch overlap with writing the previous one.
				foreach (var activities in EnumerableHelper.Batch(sourceCoreDatabaseReader.GetActivities(sourceTimeline.TimelineId, cancellationToken), Constants.GetInt(17)))
				{
					readLifetime.Dispose();
					readLifetime = null;

					using (MeasureOperation("Convert activities"))
					{
						// sortKey and changeLogOrder are value parameters of MigrateActivities, so
						// the three lines below recompute the running values from the changes it
						// returns.
						var activityChanges = MigrateActivities(sourceTimeline.TypeName, timeline.Schema, activities, foldersMap, groupsMap, groupListsMap, groupsByKeyMap, entityIdsByExternalKeyMap, groupListIdsByKeyMap, activitiesMap, lastSortKey, lastId, cancellationToken);

						firstSortKey = firstSortKey ?? activityChanges.FirstOrDefault()?.SortKey;
						lastSortKey = activityChanges.LastOrDefault()?.SortKey ?? lastSortKey;
						lastId = activityChanges.Any() ? activityChanges.Max(c => c.Id) : lastId;

						EnumerableHelper.Each(activityChanges, collectChange);
					}

					// Ensures the previous write has finished before another starts; a write
					// failure surfaces here as an exception.
					using (MeasureOperation("Wait for write"))
					{
						if (writeTask != null)
						{
							await writeTask.ConfigureAwait(false);
						}
					}

					// Started after the batch's changes are queued; it writes only full batches
					// and leaves the rest queued for the next write.
					writeTask = Task.Run(writeChanges, cancellationToken);

					readLifetime = MeasureOperation("Read activities");
				}
			}
			finally
			{
				// Closes the last read timing scope even when reading or converting throws.
				readLifetime?.Dispose();
			}

			// The final background write must finish before the flush below, or both would dequeue
			// from the queue and number batches at the same time.
			using (MeasureOperation("Wait for write"))
			{
				if (writeTask != null)
				{
					await writeTask.ConfigureAwait(false);
				}
			}

			using (MeasureOperation("Write remaining changes"))
			{
				// writeAll flushes whatever is left, including changes smaller than a full batch.
				// Activity counts from this call are not added, because progress is set to the
				// full count just below.
				var result = await WriteChanges(transaction, changesQueue, lastBatchId, changeLog.BatchSize, changeLog.ChangeLog.Name, true, cancellationToken).ConfigureAwait(false);

				lastBatchId = result.Item1;
			}

			reportProgress(activitiesCount);

			// Sort keys and last id are stored only when at least one change was produced.
			if (firstSortKey != null)
			{
				var updatedChangeLog = new SqlChangeLog(changeLog.ChangeLog.WithSortKeys(firstSortKey, lastSortKey, null).WithLastId(lastId), changeLog.BatchSize);

				changeLog = await coreDatabase.UpdateChangeLogAsync(transaction, updatedChangeLog, cancellationToken).ConfigureAwait(false);
			}

			// Moves the data sequence of the change log to the last batch id used, so later
			// batches continue after the migrated ones.
			if (lastBatchId > 0)
			{
				await coreDatabase.SetSequenceAsync(transaction, "ChangeLog_" + changeLog.ChangeLog.Name + "_Data", lastBatchId, cancellationToken).ConfigureAwait(false);
			}

			return Tuple.Create(changeLog.ChangeLog, entityKeyItems.ToArray());
		}
	}

	/// <summary>
	/// Dynamic settings run first because MigrateClientInfo records the primary server in
	/// migrationInfo before MigrateTagSources receives it.
	/// </summary>
	private async Task MigrateSettings(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		await ImportDynamicSettings(migrationInfo, cancellationToken).ConfigureAwait(false);
		await MigrateStatistics(cancellationToken).ConfigureAwait(false);
		await MigrateActiveTags(cancellationToken).ConfigureAwait(false);
		await MigrateTagSources(migrationInfo, cancellationToken).ConfigureAwait(false);
		await MigrateQuickBooksSettings(cancellationToken).ConfigureAwait(false);
	}

	private async Task MigrateStatistics(CancellationToken cancellationToken)
	{
		using (MeasureOperation("Statistics"))
		{
			Log("Migrating statistics");

			// Each statistics group is saved in a separate call as it is produced.
			foreach (var statisticsGroup in StatisticsMigrator.BuildStatisticsGroups(sourceCoreDatabaseReader, cancellationToken))
			{
				await statisticsDatabase.SaveAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	private async Task MigrateTimesheets(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Timesheets"))
		{
			Log("Migrating timesheets");

			// Timesheets are added one at a time in the order the migrator yields them.
			foreach (var timesheet in TimesheetMigrator.ConvertTimesheets(sourceCoreDatabaseReader, migrationInfo, cancellationToken))
			{
				await timesheetsDatabase.Add(timesheet, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Each of the four active tag values is written only when the source has one; missing values
	/// leave the target untouched.
	/// </summary>
	private async Task MigrateActiveTags(CancellationToken cancellationToken)
	{
		using (MeasureOperation("Active tags"))
		{
			Log("Migrating active tags");

			var lastActiveTagController = ActiveTagMapper.MapLastActiveTagController(sourceCoreDatabaseReader, cancellationToken);

			if (lastActiveTagController != null)
			{
				await lastActiveTagDatabase.UpdateLastActiveTagControllerAsync(lastActiveTagController, cancellationToken).ConfigureAwait(false);
			}

			var lastStopwatchTag = ActiveTagMapper.MapLastStopwatchTag(sourceCoreDatabaseReader, cancellationToken);

			if (lastStopwatchTag != null)
			{
				await lastActiveTagDatabase.UpdateLastStopwatchTagAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
			}

			var lastTimerDurations = ActiveTagMapper.MapLastTimerDurations(sourceCoreDatabaseReader, cancellationToken);

			if (lastTimerDurations != null)
			{
				await lastActiveTagDatabase.UpdateLastTimerDurationsAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
			}

			var lastPomodoroTag = ActiveTagMapper.MapLastPomodoroTag(sourceCoreDatabaseReader, cancellationToken);

			if (lastPomodoroTag != null)
			{
				await lastActiveTagDatabase.UpdateLastPomodoroTagAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	private async Task MigrateRecentSearches(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Recent searches"))
		{
			Log("Migrating recent searches");

			var recentSearches = RecentSearchMigrator.MigrateRecentSearches(sourceCoreDatabaseReader, migrationInfo, cancellationToken);

			// A null result means the source had nothing to migrate, and nothing is saved.
			if (recentSearches != null)
			{
				await recentSearchesDatabase.SaveAsync(recentSearches, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	private async Task MigrateQuickBooksSettings(CancellationToken cancellationToken)
	{
		using (MeasureOperation("QuickBooks settings"))
		{
			Log("Migrating QuickBooks settings");

			var quickBooksSettings = QuickBooksSettingsMigrator.MigrateQuickBooksSettings(sourceCoreDatabaseReader, cancellationToken);

			if (quickBooksSettings != null)
			{
				await quickBooksSettingsDatabase.Save(quickBooksSettings, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Builds a single DynamicSettings value through the helpers below and saves it once at the
	/// end.
	/// </summary>
	private async Task ImportDynamicSettings(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Dynamic settings"))
		{
			Log("Migrating dynamic settings");

			var dynamicSettings = new DynamicSettings();

			// Each helper receives the settings by ref because Set returns a value that must be
			// assigned back; a helper that finds no data leaves the value unchanged.
			MigrateClientInfo(migrationInfo, ref dynamicSettings, cancellationToken);
			MigrateTagShortcuts(ref dynamicSettings, cancellationToken);
			MigratePinnedTags(ref dynamicSettings, cancellationToken);
			MigrateDisplayedTags(ref dynamicSettings, cancellationToken);

			await settingsDatabase.Save(dynamicSettings, cancellationToken).ConfigureAwait(false);
		}
	}

	private void MigrateTagShortcuts(ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Tag shortcuts"))
		{
			var shortcuts = TagShortcutMapper.ToTagShortcuts(sourceCoreDatabaseReader, cancellationToken);

			// An empty shortcut collection leaves the setting unset rather than storing an empty
			// list.
			if (shortcuts.Any())
			{
				settings = settings.Set("TagShortcuts", shortcuts);
			}
		}
	}

	private void MigratePinnedTags(ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Pinned tags"))
		{
			var pinnedTags = PinnedTagMapper.MapPinnedTags(sourceCoreDatabaseReader, cancellationToken);

			if (pinnedTags != null)
			{
				settings = settings.Set("PinnedTags", pinnedTags);
			}
		}
	}

	private void MigrateDisplayedTags(ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Displayed tags"))
		{
			var displayedTags = sourceCoreDatabaseReader.ReadIntSetting("DisplayedTags", cancellationToken);
			// Both a missing value and zero leave DisplayedTags unset.
			if (displayedTags == null || displayedTags == 0) return;
			settings = settings.Set("DisplayedTags", displayedTags.Value);
		}
	}

	private void MigrateClientInfo(MigrationInfo migrationInfo, ref DynamicSettings settings, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Clientinfo"))
		{
			// Item1 is the source id of the master server and Item2 the converted server
			// documents.
			var clientInfo = ServerMigrator.MigrateServerSettings(sourceCoreDatabaseReader, textMapper, migrationInfo, cancellationToken);

			int? masterServerId = clientInfo.Item1;

			var servers = clientInfo.Item2;

			// With no servers, neither the primary server in migrationInfo nor the server settings
			// are set.
			if (servers.Any() == false)
			{
				return;
			}

			migrationInfo.SetPrimaryServer(masterServerId);

			// Finds the primary server by mapping the source master id to its target id; First
			// throws if no server has that id.
			var primaryServer = servers.First(s => s.Id == migrationInfo.SourceServerIdToTargetServerIdMap[masterServerId.Value]);

			// Every server except the primary becomes OtherServers.
			var otherServers = servers.Except(new[] { primaryServer }).ToArray();

			settings = settings.Set("MasterServer", primaryServer);

			settings = settings.Set("OtherServers", otherServers);
		}
	}

	private async Task MigrateTagSources(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Tag sources"))
		{
			Log("Migrating tag sources");

			// Each item pairs a source instance id with the document to save.
			var tagSourceInstances = TagSourceHelper.CreateTagSourceInstanceDocuments(sourceCoreDatabaseReader, migrationInfo, cancellationToken);
			var tagSourceInstanceIdsMap = new Dictionary<int, int>();

			foreach (var tagSourceInstance in tagSourceInstances)
			{
				int sourceInstanceId = tagSourceInstance.Item1;

				// The instance must be saved first, because its target id is known only afterwards
				// and the cache documents below are built from that map; a repeated source id
				// makes Add throw.
				var savedInstance = await tagSourceInstanceDatabase.SaveAsync(tagSourceInstance.Item2, cancellationToken).ConfigureAwait(false);

				tagSourceInstanceIdsMap.Add(sourceInstanceId, savedInstance.TagSourceInstanceId);
			}

			foreach (var tagCombinationList in TagSourceHelper.CreateTagSourceInstanceCacheDocuments(sourceCoreDatabaseReader, tagSourceInstanceIdsMap, cancellationToken))
			{
				await tagCombinationListDatabase.SaveTagCombinationListAsync(tagCombinationList, cancellationToken).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Produces the fixed entities for a schema ahead of any activity: the two folders for
	/// documents, the four groups for computer usage, nothing for others. Required folders or
	/// groups that are missing throw SourceDataIsInvalidException instead of being skipped.
	/// </summary>
	private Change[] MigrateChanges(
		string schemaKey,
		ChangeLogSchema changeLogSchema,
		Dictionary<int, int> foldersMap,
		Dictionary<int, int> groupsMap,
		Dictionary<int, string> groupsByKeyMap,
		Dictionary<string, int> entityIdsByExternalKeyMap,
		CancellationToken cancellationToken)
	{
		using (MeasureOperation("Changes"))
		{
			if (schemaKey == ChangeLogSchemas.Document.Key)
			{
				var folderKeys = new[]
				{
					DocumentFolderKeys.GetKeyHash(DocumentFolderKeys.WebSites),
					DocumentFolderKeys.GetKeyHash(DocumentFolderKeys.Files)
				};

				var allFolders = sourceCoreDatabaseReader.GetFolders(folderKeys, cancellationToken).ToDictionary(t => t.FolderId);
				// Collects the display keys of expected folders that are absent so the exception
				// names all of them at once.
				var missingFolders = folderKeys.Where(key => allFolders.Values.All(f => f.Key != key)).Select(DocumentFolderKeys.GetDisplayKeyFromKeyHash).ToArray();

				if (missingFolders.Any())
				{
					throw new SourceDataIsInvalidException($"Unable to find folders: {string.Join(",", missingFolders)} in source database");
				}

				var changes = new List<Change>();

				RandomSequence sortKey = null;
				int changeLogOrder = 0;

				// Changes follow the order of folderKeys, not the order the reader returned the
				// folders in.
				foreach (var folder in folderKeys.Select(key => allFolders.Values.First(f => f.Key == key)))
					AddFolderChanges(schemaKey, folder.FolderId, foldersMap, allFolders, changes, ref sortKey, ref changeLogOrder);
				return changes.ToArray();
			}

			if (schemaKey == ChangeLogSchemas.ComputerUsage.Key)
			{
				var groupKeys = new[]
				{
					ComputerUsageKeys.GetKeyHash(ComputerUsageKeys.Active),
					ComputerUsageKeys.GetKeyHash(ComputerUsageKeys.Away),
					ComputerUsageKeys.GetKeyHash(ComputerUsageKeys.SessionLocked),
					ComputerUsageKeys.GetKeyHash(ComputerUsageKeys.PowerOff)
				};

				var allGroups = sourceCoreDatabaseReader.GetGroups(groupKeys, cancellationToken).ToDictionary(t => t.GroupId);
				var missingGroups = groupKeys.Where(key => allGroups.Values.All(g => g.Key != key)).Select(ComputerUsageKeys.GetDisplayKeyFromKeyHash).ToArray();

				if (missingGroups.Any())
				{
					throw new SourceDataIsInvalidException($"Unable to find groups: {string.Join(",", missingGroups)} in source database");
				}

				var changes = new List<Change>();
				RandomSequence sortKey = null;
				int changeLogOrder = 0;
				// Only folders of the required groups that are not yet mapped are loaded, so each
				// gets a change once.
				var folderIds = allGroups.Values.Where(t => t.FolderId.HasValue).Select(t => t.FolderId.Value).Distinct().Where(id => !foldersMap.ContainsKey(id)).ToArray();
				var folders = new Dictionary<int, SourceFolder>();

				if (folderIds.Any())
				{
					folders.AddRange(sourceCoreDatabaseReader.GetFolders(folderIds, cancellationToken).ToDictionary(t => t.FolderId));
				}

				// Group changes follow the fixed order of groupKeys; AddGroupChanges receives the
				// loaded folders.
				foreach (var group in groupKeys.Select(key => allGroups.Values.First(g => g.Key == key)))
				{
					AddGroupChanges(schemaKey, changeLogSchema, group.GroupId, foldersMap, groupsMap, groupsByKeyMap, allGroups, folders, changes, entityIdsByExternalKeyMap, ref sortKey, ref changeLogOrder);
				}
				return changes.ToArray();
			}

			return new Change[0];
		}
	}

	/// <summary>
	/// Emits folder changes for the timeline's cached folders that are not yet mapped, continuing
	/// from the given sort key and order. Returns no changes when every cached folder is already in
	/// foldersMap.
	/// </summary>
	private Change[] MigrateCacheChanges(
		string schemaKey,
		int timelineId,
		Dictionary<int, int> foldersMap,
		RandomSequence sortKey,
		int changeLogOrder,
		CancellationToken cancellationToken)
	{
		using (MeasureOperation("Compute cached changelog folders"))
		{
			var cacheFolders = sourceCoreDatabaseReader.GetFolders(timelineId, cancellationToken).ToArray();

			var folderIds = cacheFolders.Select(t => t.FolderId).Distinct().Where(id => !foldersMap.ContainsKey(id)).ToArray();

			if (folderIds.Any() == false)
			{
				return new Change[0];
			}

			var folders = new List<Change>();

			// Each pass gets a lookup of only the unmapped folders, so folders already in
			// foldersMap are passed over without a new change.
			foreach (var folder in cacheFolders)
				AddFolderChanges(schemaKey, folder.FolderId, foldersMap, cacheFolders.Where(f => folderIds.Contains(f.FolderId)).ToDictionary(f => f.FolderId), folders, ref sortKey, ref changeLogOrder);

			return folders.ToArray();
		}
	}

	/// <summary>
	/// Dequeues changes into sets of batchSize and writes each set as one content row and one
	/// change row, numbering batches from lastBatchId + 1. Without writeAll only full sets leave
	/// the queue; with writeAll, once fewer than batchSize remain, each leftover change becomes its
	/// own set: batchSize 100 and 250 queued gives two sets of 100 and then 50 sets of one.
	/// </summary>
	private async Task<Tuple<int, int>> WriteChanges(
		IDatabaseTransaction transaction,
		ConcurrentQueue<Change> changesQueue,
		int lastBatchId,
		int batchSize,
		string changeLogName,
		bool writeAll,
		CancellationToken cancellationToken)
	{
		int batchId = lastBatchId;
		int activityChanges = 0;

		var changeSetEnumerable = new List<Change[]>();

		while (changesQueue.Count >= (writeAll ? 1 : batchSize))
		{
			changeSetEnumerable.Add(changesQueue.DequeueRange(changesQueue.Count >= batchSize ? batchSize : 1).ToArray());
		}

		// Serialization runs in parallel, and the saved index restores queue order so batch ids
		// follow the order changes were queued.
		var changeSets = changeSetEnumerable
			.Select((changeSet, order) => new { order, changes = changeSet })
			.AsParallel()
			.Select(data => new
			{
				data.order,
				data.changes,
				bytes = SerializeChanges(data.changes.Select(ChangeDto.CreateFrom).ToArray())
			})
			.OrderBy(changeSet => changeSet.order).ToArray();

		foreach (var changeSet in changeSets)
		{
			batchId++;

			await coreDatabase.CreateContentRowAsync(transaction, changeLogName, batchId, changeSet.bytes, cancellationToken).ConfigureAwait(false);

			// The change row is keyed by the sort key sequence of the last change in the set.
			await coreDatabase.CreateChangeRowAsync(transaction, changeLogName, changeSet.changes.Last().SortKey.Sequence, batchId, cancellationToken).ConfigureAwait(false);

			// Counts only activity changes, which is what the progress reporter measures.
			activityChanges += changeSet.changes.Count(change => change.EntityType == EntityTypes.Activity);
		}

		// Returns the last batch id used and the number of activity changes written.
		return Tuple.Create(batchId, activityChanges);
	}

	/// <summary>
	/// Converts one batch of source activities into changes, first emitting any group list, group
	/// or folder they depend on that is not yet mapped. Missing source entities are logged, not
	/// thrown; an activity whose group or group list cannot be resolved, or whose values come back
	/// null, is skipped.
	/// </summary>
	private Change[] MigrateActivities(
		string schemaKey,
		ChangeLogSchema changeLogSchema,
		SourceActivity[] activities,
		Dictionary<int, int> foldersMap,
		Dictionary<int, int> groupsMap,
		Dictionary<int, int> groupListsMap,
		Dictionary<int, string> groupsByKeyMap,
		Dictionary<string, int> entityIdsByExternalKeyMap,
		Dictionary<string, int> groupListIdsByKeyMap,
		Dictionary<int, int> activitiesMap,
		RandomSequence sortKey,
		int changeLogOrder,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();

		// Only group lists not mapped by an earlier batch are loaded.
		var groupListIds = activities.Where(a => a.GroupListId.HasValue).Select(a => a.GroupListId.Value).Distinct().Where(id => !groupListsMap.ContainsKey(id)).ToArray();
		var groupListsById = new Dictionary<int, SourceGroupList>();

		if (groupListIds.Any())
		{
			EnumerableHelper.Each(sourceCoreDatabaseReader.GetGroupLists(groupListIds, cancellationToken), groupList => groupListsById.Add(groupList.GroupListId, groupList));

			var missingGroupListIds = groupListIds.Where(id => !groupListsById.ContainsKey(id)).ToArray();

			if (missingGroupListIds.Any())
			{
				Log("Unable to find group lists: " + string.Join(",", missingGroupListIds) + " in source database");
			}
		}

		cancellationToken.ThrowIfCancellationRequested();

		// Groups referenced by the loaded group lists are loaded together with the activities' own
		// groups.
		var groupIds = activities.Where(a => a.GroupId.HasValue).Select(a => a.GroupId.Value)
			.Concat(groupListsById.Values.SelectMany(groupList => groupList.GroupIds))
			.Distinct().Where(id => !groupsMap.ContainsKey(id)).ToArray();
		var groupsById = new Dictionary<int, SourceGroup>();

		if (groupIds.Any())
		{
			EnumerableHelper.Each(sourceCoreDatabaseReader.GetGroups(groupIds, cancellationToken), group => groupsById.Add(group.GroupId, group));

			var missingGroupIds = groupIds.Where(id => !groupsById.ContainsKey(id)).ToArray();

			if (missingGroupIds.Any())
			{
				Log("Unable to find groups: " + string.Join(",", missingGroupIds) + " in source database");
			}
		}

		cancellationToken.ThrowIfCancellationRequested();

		// Folders are loaded only for groups loaded in this batch; groups already mapped already
		// have their folders mapped.
		var folderIds = groupsById.Values.Where(g => g.FolderId.HasValue).Select(g => g.FolderId.Value).Distinct().Where(id => !foldersMap.ContainsKey(id)).ToArray();
		var foldersById = new Dictionary<int, SourceFolder>();

		if (folderIds.Any())
		{
			EnumerableHelper.Each(sourceCoreDatabaseReader.GetFolders(folderIds, cancellationToken), folder => foldersById.Add(folder.FolderId, folder));

			var missingFolderIds = folderIds.Where(id => !foldersById.ContainsKey(id)).ToArray();

			if (missingFolderIds.Any())
			{
				Log("Unable to find folders: " + string.Join(",", missingFolderIds) + " in source database");
			}
		}

		var changes = new List<Change>();

		foreach (var activity in activities)
		{
			if (activity.GroupId.HasValue)
			{
				if (AddGroupChanges(schemaKey, changeLogSchema, activity.GroupId.Value, foldersMap, groupsMap, groupsByKeyMap, groupsById, foldersById, changes, entityIdsByExternalKeyMap, ref sortKey, ref changeLogOrder) == false)
				{
					continue;
				}
			}

			if (activity.GroupListId.HasValue)
			{
				if (AddGroupListChanges(schemaKey, changeLogSchema, activity.GroupListId.Value, foldersMap, groupsMap, groupListsMap, groupsByKeyMap, groupListsById, groupsById, foldersById, changes, entityIdsByExternalKeyMap, groupListIdsByKeyMap, ref sortKey, ref changeLogOrder) == false)
				{
					continue;
				}
			}

			var activityValues = CreateActivityValues(schemaKey, activity, groupsByKeyMap, groupsMap, groupListsMap, activitiesMap);

			if (activityValues == null)
			{
				continue;
			}

			sortKey = sortKey.GetNext();
			changeLogOrder = changeLogOrder + 1;

			var activityChange = new Change(sortKey, EntityTypes.Activity, changeLogOrder, activityValues);

			changes.Add(activityChange);

			// Only application timelines record source activity ids against their new change ids
			// in activitiesMap, which is shared across timelines.
			if (changeLogSchema.Key == ChangeLogSchemas.Application.Key)
			{
				activitiesMap.Add(activity.ActivityId, activityChange.Id);
			}
		}

		return changes.ToArray();
	}

	/// <summary>
	/// Ensures a group list and its groups exist as changes. Returns true if the list is already
	/// mapped or could be added, and false if it is unknown or any of its groups fails.
	/// </summary>
	private bool AddGroupListChanges(
		string schemaKey,
		ChangeLogSchema changeLogSchema,
		int groupListId,
		Dictionary<int, int> foldersMap,
		Dictionary<int, int> groupsMap,
		Dictionary<int, int> groupListsMap,
		Dictionary<int, string> groupsByKeyMap,
		Dictionary<int, SourceGroupList> groupListsById,
		Dictionary<int, SourceGroup> groupsById,
		Dictionary<int, SourceFolder> foldersById,
		List<Change> changes,
		Dictionary<string, int> entityIdsByExternalKeyMap,
		Dictionary<string, int> groupListIdsByKeyMap,
		ref RandomSequence sortKey,
		ref int changeLogOrder)
	{
		if (!groupListsById.TryGetValue(groupListId, out var groupList))
		{
			// Not loaded for this batch: acceptable only if an earlier call already mapped it.
			return groupListsMap.ContainsKey(groupListId);
		}

		foreach (int groupId in groupList.GroupIds)
		{
			if (AddGroupChanges(schemaKey, changeLogSchema, groupId, foldersMap, groupsMap, groupsByKeyMap, groupsById, foldersById, changes, entityIdsByExternalKeyMap, ref sortKey, ref changeLogOrder) == false)
			{
				return false;
			}
		}

		var groupListValues = CreateGroupListValues(groupList, groupsMap);

		// The external key joins the list's key values with commas; two source lists whose keys
		// both give "4,7" share one target group list.
		var groupListExternalKey = string.Join(",", groupListValues.GetValue<int[]>(changeLogSchema.Entities[EntityTypes.GroupList].KeyName));

		// A duplicate key reuses the existing target id, emitting no change, and is removed from
		// the lookup so later activities take the mapped path above.
		if (groupListIdsByKeyMap.ContainsKey(groupListExternalKey))
		{
			int existingGroupListId = groupListIdsByKeyMap[groupListExternalKey];
			groupListsById.Remove(groupList.GroupListId);
			groupListsMap.Add(groupList.GroupListId, existingGroupListId);
			return true;
		}

		// Sort key and order advance only for lists that really produce a change.
		sortKey = sortKey.GetNext();
		var groupListChange = new Change(sortKey, EntityTypes.GroupList, ++changeLogOrder, groupListValues);

		changes.Add(groupListChange);
		groupListIdsByKeyMap.Add(groupListExternalKey, groupListChange.Id);
		groupListsById.Remove(groupList.GroupListId);
		groupListsMap.Add(groupList.GroupListId, groupListChange.Id);

		return true;
	}

	/// <summary>
	/// Emits a folder change once. Removing the folder from the lookup and adding it to foldersMap
	/// makes later calls for the same id return true with no new change. Returns false for an id
	/// that is neither loaded nor mapped.
	/// </summary>
	private static bool AddFolderChanges(
		string schemaKey,
		int folderId,
		Dictionary<int, int> foldersMap,
		Dictionary<int, SourceFolder> foldersById,
		List<Change> changes,
		ref RandomSequence sortKey,
		ref int changeLogOrder)
	{
		if (!foldersById.TryGetValue(folderId, out var folder))
		{
			return foldersMap.ContainsKey(folderId);
		}

		sortKey = sortKey.GetNext();
		var folderChange = new Change(sortKey, EntityTypes.Folder, ++changeLogOrder, CreateFolderValues(schemaKey, folder));

		changes.Add(folderChange);
		foldersById.Remove(folder.FolderId);
		foldersMap.Add(folder.FolderId, folderChange.Id);

		return true;
	}

	/// <summary>
	/// Builds the key index entry for a change from the value under its entity's key name, with the
	/// sort sequence and change id.
	/// </summary>
	public static EntityKeyItem CreateEntityKeyItem(Change change, ChangeLogSchema changeLogSchema)
	{
		string keyName = changeLogSchema.Entities[change.EntityType].KeyName;

		if (keyName != null)
		{
			return new EntityKeyItem(change.EntityType, Convert.ToString(change.Values[keyName]), change.SortKey.Sequence, change.Id);
		}

		return null;
	}

	/// <summary>
	/// Puts timelines from the "Default" source address first and, within each group, application
	/// timelines ahead of others. MigrateActivities fills activitiesMap only for the application
	/// schema, while every schema passes that map to CreateActivityValues.
	/// </summary>
	private static IEnumerable<SourceTimeline> OrderTimelines(IEnumerable<SourceTimeline> timelines)
	{
		return timelines
			.OrderBy(t => t.SourceAddress == "Default" ? 0 : 1)
			.ThenBy(t => t.TypeName == ChangeLogSchemas.Application.Key ? 0 : 1);
	}

	/// <summary>
	/// No work runs in the background after StartAsync, so stopping completes at once.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.FromResult(true);
	}
}
