namespace BriroTor.Ui.Components.Connections;

/// <summary>
/// The Connections page's layout, decided and ready to draw: a favorites
/// shelf pinned first, the ungrouped shelf, and one shelf per folder. Built by
/// <see cref="Of"/>; names no renderer, so the decision is testable against
/// plain data without standing up Blazor.
/// </summary>
public sealed record ConnectionShelves<T>
{
    public required IReadOnlyList<T> Favorites { get; init; }
    public required IReadOnlyList<T> Loose { get; init; }
    /// <summary>
    /// Never holds an empty folder. A folder whose connections are all favorites gets no shelf.
    /// </summary>
    public required IReadOnlyList<ConnectionFolder<T>> Folders { get; init; }

    /// <summary>
    /// Decomposes already-sourced connections into the page's shelves.
    /// Takes each connection's folder and favorite state through plain
    /// projections, so this stays out of sourcing. A favorited connection
    /// goes to the favorites shelf only; the remaining connections go to the
    /// loose shelf when they have no folder, otherwise to their folder's
    /// shelf. Folders are grouped case-insensitively and ordered
    /// alphabetically (case-insensitive); members keep the caller's order
    /// within each shelf.
    /// </summary>
    public static ConnectionShelves<T> Of(
        IEnumerable<T> connections,
        Func<T, string?> folderOf,
        Func<T, bool> favorite)
    {
        ArgumentNullException.ThrowIfNull(connections);
        ArgumentNullException.ThrowIfNull(folderOf);
        ArgumentNullException.ThrowIfNull(favorite);

        // Materialized once so a lazy or one-shot source is enumerated a single time. folderOf and
        // favorite still run more than once per connection, so each must give the same answer
        // every time.
        var all = connections.ToList();
        // Favorites are removed before the folder split, so a favorited connection that has a
        // folder never also appears on that folder's shelf.
        var offShelf = all.Where(connection => !favorite(connection)).ToList();
        // Folder names that differ only in case share one shelf, named with the spelling met
        // first: "Work" then "work" give one shelf, "Work".
        return new ConnectionShelves<T>
        {
            Favorites = [.. all.Where(favorite)],
            Loose = [.. offShelf.Where(connection => folderOf(connection) is null)],
            Folders = [.. offShelf
                .Where(connection => folderOf(connection) is not null)
                .GroupBy(connection => folderOf(connection)!, StringComparer.OrdinalIgnoreCase)
                .OrderBy(folder => folder.Key, Alphabetical)
                .Select(folder => new ConnectionFolder<T> { Name = folder.Key, Connections = [.. folder] })]
        };
    }

    // Case-insensitive ordering under the invariant culture, so folder order
    // does not depend on the user's locale.
    private static readonly StringComparer Alphabetical =
        StringComparer.Create(System.Globalization.CultureInfo.InvariantCulture, ignoreCase: true);
}
