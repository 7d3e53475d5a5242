/*
 * Reads every tag shortcut from the source database and maps each one, in order, into a target
 * TagShortcut that carries the same tags, notes and key.
 */
using System.Linq;
using System.Threading;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;

internal class TagShortcutMigrator
{
    public static TagShortcut[] ReadTagShortcuts(SourceDatabaseReader sourceDatabaseReader, CancellationToken cancellationToken)
    {
        return sourceDatabaseReader.GetTagShortcuts(cancellationToken)
            .Select(Map)
            .ToArray();
    }

    private static TagShortcut Map(SourceTagShortcut sourceTagShortcut)
    {
        var target = new TagShortcut();
        // The source's TagGroups array is assigned as is, so the target and the source share the
        // same array.
        target.Tags = sourceTagShortcut.TagGroups;
        target.Notes = sourceTagShortcut.Notes;
        target.Key = sourceTagShortcut.Key;
        return target;
    }
}
