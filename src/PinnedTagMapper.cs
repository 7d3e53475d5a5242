/*
 * Maps each pinned-tag row from the source reader to a target PinnedTag, or returns null when the
 * reader returns no rows.
 */
using System.Linq;
using System.Threading;
using Finkit.ManicTime.Shared.Tags.Labels;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags;

internal class PinnedTagMapper
{
    public static PinnedTag[] GetPinnedTags(SourceDatabaseReader reader, CancellationToken token)
    {
        var rows = reader.GetPinnedTags(token);
        if (rows == null) return null;
        return rows.Select(ConvertToPinnedTag).ToArray();
    }

    private static PinnedTag ConvertToPinnedTag(SourcePinnedTag source)
    {
        // Copying into a new list leaves the source tags unchanged; e.g. tags [a] with IsBillable
        // true become [a, Billable].
        var labels = source.Tags.ToList();
        if (source.IsBillable)
            labels.Add(TagLabels.Billable);

        // Notes that StringChecks.IsEmpty reports as empty are stored as null.
        return new PinnedTag
        {
            Tags = labels.ToArray(),
            Notes = StringChecks.IsEmpty(source.Notes) ? null : source.Notes,
            PinIndex = source.PinIndex
        };
    }
}
