/*
 * Declares a Plugin-attributed class that takes all of its behaviour from the ServerSourcePlugin
 * base class and adds no members.
 */
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Plugins.ServerSourceType;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;

namespace ClientPlugins.Core
{
    [Plugin]
    public class ClientServerSourcePlugin : ServerSourcePlugin
    {
    }
}
