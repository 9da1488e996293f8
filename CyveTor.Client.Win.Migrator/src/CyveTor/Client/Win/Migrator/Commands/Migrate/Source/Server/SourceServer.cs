/*
 * A server record read from the source: ids, address, version, access token, the last tag sync
 * kind and the server type.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
	public class SourceServer
	{
		public int ServerId { get; set; }
		public string IntegrationId { get; set; }
		public string Url { get; set; }
		public string Version { get; set; }
		public string AccessToken { get; set; }
		public ApproveServerTagsType LastServerSyncType { get; set; }
		public ServerType Type { get; set; }
	}
}
