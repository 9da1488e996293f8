/*
 * The document timeline's group, built without a default display name function.
 */
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.Timelines.Documents
{
    public class DocumentGroup : Group
    {
    }
}
