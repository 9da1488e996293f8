/*
 * Defines the target shape of a tag shortcut and a mapper that reads every source shortcut and
 * copies it one-to-one into the target. The source TagGroups become Tags, while Notes and Key are
 * copied unchanged.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using System.Linq;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts
{
    public class TagShortcut
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public char Key { get; set; }
    }
}

internal class TagShortcutMapper
{
    /// <summary>
    /// ToArray runs the query inside this call, so the reader is enumerated while the cancellation
    /// token is still in scope.
    /// </summary>
    public static TagShortcut[] ToTagShortcuts(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        return sourceDatabaseReader.GetTagShortcuts(cancellationToken)
            .Select(shortcut => new TagShortcut
            {
                Tags = shortcut.TagGroups,
                Notes = shortcut.Notes,
                Key = shortcut.Key
            })
            .ToArray();
    }
}
