/*
 * Migrates the source timelines into the target database in one transaction, creating a view
 * timeline and change log for each and indexing its changes. The helpers turn source folders,
 * groups, group lists and activities into change entries. Groups are deduplicated by external key,
 * and new changes take increasing sort keys and change-log order numbers carried through ref
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using Shared.Storage;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService
{
	/// <summary>
	/// Makes a view timeline with its change log for each source timeline that migrates, and writes into the change log
	/// the changes of the timeline's folders, groups, group lists and activities.
	/// </summary>
	private async Task MigrateTimelines(MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		using (MeasureOperation("Timelines"))
		{
			Log("Migrating timelines");

			var sourceTimelines = OrderTimelines(sourceCoreDatabaseReader.GetTimelines(cancellationToken)).ToArray();
			// Counting before the transaction lets each timeline's count and the overall total go
			// to the change builder.
			var activitiesCounts = sourceTimelines.ToDictionary(t => t.TimelineId, t => sourceCoreDatabaseReader.CountActivities(t.TimelineId, cancellationToken));
			int totalActivitiesCount = activitiesCounts.Values.Sum();
			// Shared across timelines, so activity ids mapped for one timeline stay visible while
			// later ones are built.
			var activitiesMap = new Dictionary<int, int>();

			// All timelines share one transaction committed only after the loop; an exception
			// before Commit leaves it uncommitted when the using disposes it.
			using (var transaction = await targetDatabase.BeginTransaction(cancellationToken).ConfigureAwait(false))
			{
				foreach (var sourceTimeline in sourceTimelines)
				{
					var viewTimeline = await coreDatabase.CreateViewTimelineAsync(transaction, sourceTimeline, Guid.NewGuid().ToString("N"), migrationInfo, cancellationToken).ConfigureAwait(false);

					// A null view timeline means the timeline is skipped: no mapping, change log
					// or index entries.
					if (viewTimeline == null)
					{
						Log("Timeline {0} has nothing to migrate", sourceTimeline.TimelineId);
						continue;
					}

					migrationInfo.SourceTimelineIdToTargetTimelineMap.Add(sourceTimeline.TimelineId, viewTimeline);

					var timeline = timelineService.GetTimeline(viewTimeline.TimelineKey, viewTimeline.SchemaName, viewTimeline.BaseSchemaName);
					// The change log must exist for the timeline's id and schema key before its
					// changes are built.
					await coreDatabase.CreateChangeLogAsync(transaction, timeline.Id, timeline.Schema.Key, cancellationToken).ConfigureAwait(false);

					var changes = await BuildTimelineChanges(transaction, sourceTimeline, timeline, activitiesCounts[sourceTimeline.TimelineId], totalActivitiesCount, activitiesMap, cancellationToken).ConfigureAwait(false);

					if (changes != null)
					{
						// Null items in the built list are dropped before indexing.
						await timelinesIndexesDatabase.AddAsync(transaction, changes.Item1.Name, changes.Item2.Where(item => item != null).ToArray(), cancellationToken).ConfigureAwait(false);
					}
				}

				transaction.Commit();
			}
		}
	}

	/// <summary>
	/// Adds a change for one group, adding its folder first; returns whether the group ends up
	/// mapped.
	/// </summary>
	private static bool AddGroupChanges(
		string schemaKey,
		ChangeLogSchema changeLogSchema,
		int groupId,
		Dictionary<int, int> foldersMap,
		Dictionary<int, int> groupsMap,
		Dictionary<int, string> groupsByKeyMap,
		Dictionary<int, SourceGroup> groupsById,
		Dictionary<int, SourceFolder> foldersById,
		List<Change> changes,
		Dictionary<string, int> entityIdsByExternalKeyMap,
		ref RandomSequence sortKey,
		ref int changeLogOrder)
	{
		if (!groupsById.TryGetValue(groupId, out var group))
		{
			// A group missing here was removed by an earlier call or was never loaded, so the
			// answer is whether it was mapped.
			return groupsMap.ContainsKey(groupId);
		}

		// If the folder can't be added, the group migrates without its folder.
		if (group.FolderId.HasValue && AddFolderChanges(schemaKey, group.FolderId.Value, foldersMap, foldersById, changes, ref sortKey, ref changeLogOrder) == false)
		{
			group = group.WithoutFolder();
		}

		var groupValues = EntityValueFactory.CreateGroup(schemaKey, group, foldersMap);
		var groupExternalKey = Convert.ToString(groupValues[changeLogSchema.Entities[EntityTypes.Group].KeyName]);

		// Removing the group makes a repeat call for the same id take the early return above.
		groupsById.Remove(group.GroupId);
		groupsByKeyMap[group.GroupId] = group.Key;

		// A group whose external key was already seen reuses that change's id; no new change, sort
		// key or order number is used.
		if (entityIdsByExternalKeyMap.TryGetValue(groupExternalKey, out int existingGroupId))
		{
			groupsMap.Add(group.GroupId, existingGroupId);
			return true;
		}

		sortKey = sortKey.GetNext();
		// Pre-increment: with 5 on entry this change gets 6, and the caller continues from 6.
		var groupChange = new Change(sortKey, EntityTypes.Group, ++changeLogOrder, groupValues);

		changes.Add(groupChange);
		entityIdsByExternalKeyMap.Add(groupExternalKey, groupChange.Id);
		groupsMap.Add(group.GroupId, groupChange.Id);

		return true;
	}

	private static EntityValues CreateFolderValues(string schemaKey, SourceFolder folder)
	{
		return EntityValueFactory.CreateFolder(schemaKey, folder);
	}

	private static EntityValues CreateGroupListValues(SourceGroupList groupList, Dictionary<int, int> groupsMap)
	{
		return EntityValueFactory.CreateGroupList(groupList, groupsMap);
	}

	private static EntityValues CreateActivityValues(
		string schemaKey,
		SourceActivity activity,
		Dictionary<int, string> groupsByKeyMap,
		Dictionary<int, int> groupsMap,
		Dictionary<int, int> groupListsMap,
		Dictionary<int, int> activitiesMap)
	{
		return EntityValueFactory.CreateActivity(schemaKey, activity, groupsByKeyMap, groupsMap, groupListsMap, activitiesMap);
	}

	/// <summary>A batch of changes as it is stored: JSON in UTF-8.</summary>
	private static byte[] SerializeChanges(ChangeDto[] changes)
	{
		return Serializer.SerializeUtf8(changes);
	}

	private static IDisposable MeasureOperation(string name)
	{
		return ApplicationOperationMonitor.Instance.CreateRootOperation(name);
	}

	private static void Log(string format, params object[] args)
	{
		// With no arguments the text is written as is, so braces in a plain message aren't read as
		// format items.
		ApplicationLog.WriteInfo(args.Length == 0 ? format : string.Format(format, args));
	}
}
