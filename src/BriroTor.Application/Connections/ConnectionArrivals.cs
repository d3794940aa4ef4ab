using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Jalronor.Sdk.Domain;

using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Normalizes a batch of <see cref="ClusterConnection"/> being added to the saved
/// connections in one operation, such as importing a file, by renaming any that
/// would clash with the rest.
/// </summary>
internal static class ConnectionArrivals
{
    /// <summary>
    /// Returns <paramref name="arriving"/> renamed so that none clashes with anything
    /// already in <paramref name="saved"/> or with another of the batch.
    /// </summary>
    /// <remarks>
    /// A connection keeps its name unless it would clash; one that would clash is
    /// renamed with a number, shortened as far as is needed to leave room for it, the
    /// way <see cref="ConnectionCopyName.Of"/> shortens a copy's name. A folder a
    /// connection is moved to is the folder of that name already there, if any.
    /// </remarks>
    public static IReadOnlyList<ClusterConnection> Of(
        IReadOnlyList<ClusterConnection> saved,
        IEnumerable<(ClusterConnection Connection, ConnectionId Id, IReadOnlyCollection<ConnectionSecret> Secrets)> arriving)
    {
        // Seeded with the saved names only; each arrival's chosen name is added as it is settled,
        // so the batch is checked against itself as well.
        var taken = saved.Select(connection => connection.Name).ToList();
        var normalized = new List<ClusterConnection>();

        foreach (var (connection, id, secrets) in arriving)
        {
            var name = Untaken(connection.Name, taken);
            // Two arrivals both named like a saved connection therefore get numbers 2 and 3 rather
            // than both getting 2.
            taken.Add(name);

            // Only saved connections are searched, so a folder first requested by an earlier
            // arrival in this batch is not matched, and a later arrival keeps its own spelling of
            // it.
            FolderName? folder = connection.Folder is { } requested
                ? ConnectionFolders.Named(saved, requested) ?? requested
                : null;

            normalized.Add(connection.ArrivedAs(id, name, folder, secrets));
        }

        return normalized;
    }

    /// <summary>
    /// Returns <paramref name="name"/>, numbered past whatever it would clash with
    /// among <paramref name="taken"/> and shortened as far as makes the number fit.
    /// </summary>
    private static ConnectionName Untaken(ConnectionName name, IReadOnlyCollection<ConnectionName> taken)
    {
        // A name that clashes with nothing is kept as it is, without a number.
        if (!taken.Any(other => other.IsTheSameAs(name))) return name;

        // Numbering starts at 2, so the unnumbered name counts as the first.
        var number = 2;
        while (true)
        {
            var candidate = Numbered(name.Value, number);
            if (!taken.Any(other => other.IsTheSameAs(candidate))) return candidate;
            number++;
        }
    }

    /// <summary>
    /// Returns <paramref name="original"/> numbered with <paramref name="number"/>
    /// in the translated form the user interface says that in.
    /// </summary>
    /// <remarks>
    /// The prefix is measured as a blank original, so the original is shortened to
    /// what is left of the 100 characters the number appended to it.
    /// </remarks>
    private static ConnectionName Numbered(string original, int number)
    {
        var culture = CultureInfo.CurrentUICulture;
        var format = Texts.GetString("ConnectionArrival_Numbered", culture)!;
        // The format's own text and the number's digits are measured by formatting with an empty
        // original. For example, an overhead of 6 leaves room for 94, so a 120-character original
        // is cut to 94 before the number is added.
        var overhead = string.Format(culture, format, string.Empty, number).Length;
        var room = ConnectionName.MaximumLength - overhead;
        ConnectionName.TryParse(string.Format(culture, format,
            original.Length <= room ? original : Cut(original, room), number), out var numbered, out _);
        return numbered;
    }

    /// <summary>
    /// Returns <paramref name="text"/> shortened to <paramref name="length"/>
    /// characters, trimmed of whatever space falls where the cut left it, and of half
    /// a surrogate pair it would otherwise strand at its end.
    /// </summary>
    private static string Cut(string text, int length)
    {
        // Stepping back from a high surrogate and trimming only ever shorten the cut, so the
        // result never exceeds the room.
        if (length > 0 && char.IsHighSurrogate(text[length - 1])) length--;

        return text[..length].TrimEnd();
    }

    private static readonly System.Resources.ResourceManager Texts = new(
        "BriroTor.Application.Resources.Connections.ConnectionArrivals",
        typeof(ConnectionArrivals).Assembly);
}
