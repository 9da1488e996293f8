/*
 * Turns each source server, with its document and timeline shares, into server settings for the
 * new database. One server is made primary: the first of the preferred type, else the first the
 * server helper reports as a core server, else the first listed. Each new id is recorded against
 * its source id in the migration info. The result pairs the primary's source id with the settings,
 * or a null id and an empty array when there are no servers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;

static partial class ServerMigrator
{
	public static Tuple<int?, SettingsServerDto[]> MigrateServerSettings(SourceDatabaseReader sourceDatabase, ITextMapper textMapper, MigrationInfo migrationInfo, CancellationToken cancellationToken)
	{
		var sourceServers = sourceDatabase.GetServers(cancellationToken).ToArray();
		var sourceServerDocuments = sourceDatabase.GetServerDocuments(cancellationToken).ToArray();
		var sourceTimelineShares = sourceDatabase.GetTimelineShares(cancellationToken).ToArray();
		var sourceTimelines = sourceDatabase.GetTimelines(cancellationToken);

		// Returning here also keeps First() below from throwing on an empty sequence.
		if (sourceServers.Any() == false)
			return new Tuple<int?, SettingsServerDto[]>(null, new SettingsServerDto[0]);

		var primaryServer = sourceServers.FirstOrDefault(x => x.Type == ServerType.Oblatix) ??
		                    sourceServers.FirstOrDefault(x => ServerHelper.IsCyveTorCoreServer(x)) ??
		                    sourceServers.First();

		var settingsServerDtos = sourceServers
			.Select(sourceServer =>
			        {
				        // Only the first document with this server id is used; the timelines are
				        // those of this server's shares, each resolved to its source timeline.
				        var settingsServerDto = CreateSettingsServerDto(
					        sourceServer,
					        sourceServerDocuments.FirstOrDefault(x => x.ServerId == sourceServer.ServerId),
					        sourceTimelineShares
						        .Where(x => x.ServerId == sourceServer.ServerId)
						        .Select(GetSourceTimeline).ToArray(),
					        sourceServer == primaryServer,
					        textMapper);

				        // Runs inside the lazy Select, so the map fills only when ToArray
				        // enumerates the query.
				        migrationInfo.SourceServerIdToTargetServerIdMap[sourceServer.ServerId] = settingsServerDto.Id;

				        return settingsServerDto;
			        })
			.ToArray();

		return new Tuple<int?, SettingsServerDto[]>(primaryServer.ServerId, settingsServerDtos);


		// Single throws when no source timeline, or more than one, has the share's key as its type
		// name, failing the whole call.
		SourceTimeline GetSourceTimeline(SourceTimelineShare x)
			=> sourceTimelines.Single(y => y.TypeName == x.TimelineKey);
	}
}

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server
{
	public class SettingsServerDto
	{
		/// <summary>
		/// Two-way map between the stored tag-approval text and the approval enum; the migrator
		/// looks it up by enum to get the text.
		/// </summary>
		public readonly static BiDictionary<string, ApproveServerTagsType> ApproveServerTagsTypeMap = new BiDictionary<string, ApproveServerTagsType>
		                                                                                               {
			                                                                                               {"doNotRequest", ApproveServerTagsType.None},
			                                                                                               {"onUpload", ApproveServerTagsType.Warn},
			                                                                                               {"delayed", ApproveServerTagsType.Strict}
		                                                                                               };

		public string Id { get; set; }
		public string Url { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string AccessToken { get; set; }
		public int? SyncInterval { get; set; }
		public bool IsSyncPaused { get; set; }
		public string ApproveTagsType { get; set; }
		public KeyValuePair<string, string>[] DefaultRequestHeaders { get; set; }
		public SettingsServerTimelineDto[] Timelines { get; set; }
	}


	public class SettingsServerTimelineDto
	{
		public string SchemaName { get; set; }
		public string Home { get; set; }
	}
}
