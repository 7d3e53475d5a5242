using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.DocumentDb;

internal partial class MigrationStartupService : IStartupService
{
    /// <summary>
    /// Keeps each tag shortcut and each pinned tag as its own document in the target's document
    /// store. A source without pinned-tag data writes no pinned tags.
    /// </summary>
    private async Task MigrateTagShortcutsAndPinnedTags(CancellationToken cancellation)
    {
        using (DisposableFactory.Create(nameof(MigrateTagShortcutsAndPinnedTags), null))
        {
            TagShortcut[] tagShortcuts = TagShortcutMigrator.ReadTagShortcuts(sourceReader, cancellation);
            foreach (TagShortcut tagShortcut in tagShortcuts)
                await documentDatabase.CreateAsync(tagShortcut, cancellation).ConfigureAwait(false);

            PinnedTag[] pinnedTags = PinnedTagMapper.GetPinnedTags(sourceReader, cancellation);
            if (pinnedTags == null)
                return;
            foreach (PinnedTag pinnedTag in pinnedTags)
                await documentDatabase.CreateAsync(pinnedTag, cancellation).ConfigureAwait(false);
        }
    }
}
