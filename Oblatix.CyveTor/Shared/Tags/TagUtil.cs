using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Shared.Tags.Labels;

namespace Oblatix.CyveTor.Shared.Tags
{
    public static class TagUtil
    {
        public static IEnumerable<string> GetDisplayNameWithoutLabels(IEnumerable<string> tags)
        {
            return tags.Where(t => !TagLabels.IsLabel(t));
        }

        /// <summary>The tags of a combination, each once, whatever its casing (the first casing met stays).</summary>
        public static string[] GetAllSingleTagsInSingleCasingFromTagCombination(IEnumerable<string> tagCombination)
        {
            return tagCombination.Distinct(System.StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
