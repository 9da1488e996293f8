/*
 * The tag timeline's group, built without a default display name function.
 */
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.Timelines.Tags
{
    public class TagGroup : Group
    {
    }
}
