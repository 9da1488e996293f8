/*
 * Gives three kinds explicit numbers, so reordering the members cannot change their stored values.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public enum AutoTagType
    {
        Regular = 0,
        Absorb = 1,
        Append = 2,
    }
}
