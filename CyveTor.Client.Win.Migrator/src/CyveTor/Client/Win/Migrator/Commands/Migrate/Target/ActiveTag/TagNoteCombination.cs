/*
 * Tags and Notes are get-only and set once by the constructor, though the tags array itself stays
 * mutable.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class TagNoteCombination
    {
        public string[] Tags { get; }
        public string Notes { get; }

        public TagNoteCombination(string[] tags, string notes)
        {
            Tags = tags;
            Notes = notes;
        }
    }
}
