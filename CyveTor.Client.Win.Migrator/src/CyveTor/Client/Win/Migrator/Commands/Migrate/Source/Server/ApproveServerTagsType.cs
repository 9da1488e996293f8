/*
 * Lists three levels, and None comes first, so it is the default zero value.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public enum ApproveServerTagsType
    {
        None,
        Warn,
        Strict,
    }
}
