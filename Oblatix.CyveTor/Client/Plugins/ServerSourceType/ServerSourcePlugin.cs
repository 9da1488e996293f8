// The source type of timelines kept on the project's server. The server and its timelines are not part of this
// repository: the plug-in registers nothing.
namespace Oblatix.CyveTor.Client.Plugins.ServerSourceType
{
    public class ServerSourcePlugin
    {
    }
}
