/*
 * Per-server sign-in and sync settings from the source, tied to a server by ServerId; the sync
 * interval may be absent, and default request headers are name-value pairs.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
	public class SourceServerDocument
	{
		public int ServerId { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public int? SyncInterval { get; set; }
		public bool IsSyncPaused { get; set; }
		public KeyValuePair<string, string>[] DefaultRequestHeaders { get; set; }
	}
}
