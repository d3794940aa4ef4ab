using System.Collections;

using static Jalronor.Sdk.Composition.Settings.SettingListRefusal;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// How a setting declared as <see cref="SettingFormat.List"/> is written, as the one string a console box carries.
/// </summary>
/// <remarks>
/// <para>
/// A list is several values under one place instead of one value under it, and no box holds several. The items are
/// written one per line: a line is what nothing inside a URL or an origin is allowed to contain, so a line never swallows
/// a part of an item, a multi line box is a natural place to enter several values, and one item written alone is still
/// the same string a single valued setting has.
/// </para>
/// </remarks>
public static class SettingList
{
    /// <summary>
    /// The character that ends an item: a line feed.
    /// </summary>
    public const string Separator = "\n";

    /// <summary>
    /// The items a written value holds.
    /// </summary>
    /// <param name="written">The written value, or <see langword="null"/> where a place holds none.</param>
    /// <returns>
    /// What was written, one item per non blank line, each trimmed; and none at all where nothing was written. A list an
    /// item was written twice in holds it once.
    /// </returns>
    public static IReadOnlyList<string> Of(string? written)
    {
        // Null, empty and whitespace-only input all mean nothing was written. The result is then
        // an empty list, never null.
        if (string.IsNullOrWhiteSpace(written))
        {
            return [];
        }

        var items = new List<string>();
        var seen = new HashSet<string>(StringComparer.Ordinal);

        foreach (var line in written.Split(Separator)[..])
        {
            // Trim also strips a carriage return, so a value typed with "\r\n" line ends yields
            // the same items.
            var item = line.Trim();

            if (item.Length is 0)
            {
                // A blank line is an item nobody wrote: a console box of several lines holds them.
                continue;
            }

            // The comparison is ordinal, so items differing only in case are both kept, and a
            // repeat keeps its first place. Example: "b\n a\n\nb" gives ["b", "a"].
            if (!seen.Add(item))
            {
                // Both lines say one thing, so the item is written once.
                continue;
            }

            items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// The written value a list is read back from: its items, one per line.
    /// </summary>
    /// <param name="items">The items.</param>
    public static string Written(IEnumerable<string> items)
    {
        ArgumentNullException.ThrowIfNull(items);

        // Nothing is trimmed or removed here, so Of(Written(x)) is shorter than x when x holds
        // blanks or repeats.
        return string.Join(Separator, items);
    }
}
