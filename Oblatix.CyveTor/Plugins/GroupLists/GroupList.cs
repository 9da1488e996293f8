/*
 * A colored set of groups on a timeline; Groups starts as an empty array, not null.
 */
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.GroupLists
{
    public class GroupList : TimelineEntity
    {
        public int GroupListId { get; set; }

        public int Color { get; set; }

        public Group[] Groups { get; set; } = new Group[0];
    }
}
