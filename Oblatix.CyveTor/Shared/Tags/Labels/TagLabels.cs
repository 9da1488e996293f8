using System;

namespace Oblatix.CyveTor.Shared.Tags.Labels
{
    /// <summary>
    /// Labels are tags of their own kind (billable, ...), told from other tags by their prefix.
    /// </summary>
    public static class TagLabels
    {
        public const string Prefix = "$";
        public const string Billable = Prefix + "Billable";

        public static bool IsLabel(string tag)
        {
            return tag != null && tag.StartsWith(Prefix, StringComparison.Ordinal);
        }
    }
}
