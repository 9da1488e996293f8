/*
 * Builds one server's settings for the new database from its source row, its optional document and
 * the timelines shared with it, under a fresh random id.
 */
using System;
using System.Linq;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;

static partial class ServerMigrator
{
	/// <summary>A server's settings in the new database, with its id there; its secrets are protected by the text mapper.</summary>
	private static SettingsServerDto CreateSettingsServerDto(SourceServer server, SourceServerDocument document, SourceTimeline[] sharedTimelines, bool isPrimary, ITextMapper textMapper)
	{
		// Password and access token go through the text mapper only when present; without a
		// document, username, interval and headers stay null and sync is unpaused. The approval
		// lookup relies on the last sync type being one of the map's three values.
		return new SettingsServerDto
		{
			Id = Guid.NewGuid().ToString(),
			Url = server.Url,
			Username = document?.Username,
			Password = document?.Password == null ? null : textMapper.Protect(document.Password),
			AccessToken = server.AccessToken == null ? null : textMapper.Protect(server.AccessToken),
			SyncInterval = document?.SyncInterval,
			IsSyncPaused = document?.IsSyncPaused ?? false,
			ApproveTagsType = SettingsServerDto.ApproveServerTagsTypeMap[server.LastServerSyncType],
			DefaultRequestHeaders = document?.DefaultRequestHeaders,
			Timelines = sharedTimelines.Select(t => new SettingsServerTimelineDto { SchemaName = t.TypeName, Home = t.SourceAddress }).ToArray()
		};
	}
}
