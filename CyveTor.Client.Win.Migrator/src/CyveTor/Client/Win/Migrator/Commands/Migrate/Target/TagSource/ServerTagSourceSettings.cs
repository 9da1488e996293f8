/*
 * Carries the target server id for a server-based tag source.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class ServerTagSourceSettings
    {
        public string ServerId { get; set; }
        public ServerTagSourceSettings(string serverId)
        {
            ServerId = serverId;
        }
    }
}
