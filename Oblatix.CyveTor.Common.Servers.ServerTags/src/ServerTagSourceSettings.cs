/*
 * Per-instance settings: the server the tag source pulls from and its refresh interval in seconds.
 */
using Oblatix.CyveTor.Common.TagSources;

namespace Oblatix.CyveTor.Common.Servers.ServerTags
{
    public class ServerTagSourceSettings : ITagSourceSettings
    {
        public string ServerId { get; set; }
        public int? TagRefreshInterval { get; set; }
    }
}
