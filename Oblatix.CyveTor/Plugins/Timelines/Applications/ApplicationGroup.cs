/*
 * The application timeline's group, built without a default display name function.
 */
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.Timelines.Applications
{
    public class ApplicationGroup : Group
    {
    }
}
