/*
 * One share of a timeline on a server with a user, identified by the share id and the server id.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
	public class SourceTimelineShare
	{
		public int TimelineShareId { get; set; }
		public int ServerId { get; set; }
		public string TimelineKey { get; set; }
		public string UserId { get; set; }
		public string UserName { get; set; }
		public string UserEmail { get; set; }
	}
}
