using System.Globalization;
using System.Text.RegularExpressions;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The words a refusal for a written item is written in, and the reading of the words it was written in.
/// </summary>
/// <remarks>
/// A list is validated one item at a time, and a refusal of an item names the position of the item, so that it can be
/// told apart from a refusal about anything else and the position read back out of it.
/// </remarks>
public static class SettingListRefusal
{
    /// <summary>
    /// What a refusal for an item is written in by the programme, with the <i>position</i> of the item and what the
    /// item <i>is</i> not, as the two values it names.
    /// </summary>
    public const string Format = "a list written one item per line whose item {0} is {1}";

    /// <summary>
    /// This is built once from Format, so rewording Format also changes what ItemIn reads back. A
    /// match that runs past 100 ms throws RegexMatchTimeoutException instead of hanging.
    /// </summary>
    private static readonly Regex ItemRefusalPattern = new(
        ReadingOf(Format),
        RegexOptions.CultureInvariant,
        TimeSpan.FromMilliseconds(100));

    /// <summary>
    /// The words a refusal of an item is written in, with the place of the item they name.
    /// </summary>
    /// <param name="position">The place of the item, from <c>1</c>.</param>
    /// <param name="expected">What the item is not, as a phrase that finishes the sentence.</param>
    public static string OfItem(int position, string expected)
    {
        // Positions count from 1, as a person reading "item 1" expects.
        ArgumentOutOfRangeException.ThrowIfLessThan(position, 1);
        ArgumentException.ThrowIfNullOrWhiteSpace(expected);

        // Example: OfItem(2, "no URL") gives "a list written one item per line whose item 2 is no
        // URL".
        return string.Format(CultureInfo.InvariantCulture, Format, position, expected);
    }

    /// <summary>
    /// The place of the item a refusal talks about, or nothing where it does not talk about one.
    /// </summary>
    /// <param name="refused">The refusal.</param>
    public static int? ItemIn(string? refused)
    {
        if (string.IsNullOrWhiteSpace(refused))
        {
            return null;
        }

        var match = ItemRefusalPattern.Match(refused);

        // A refusal about anything but an item yields null, not position zero.
        if (match is not { Success: true })
        {
            return null;
        }

        // The "position" group is the one ReadingOf puts where {0} stood.
        return int.Parse(match.Groups["position"].Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The regular expression the format is read back by, with the <i>position</i> of the item as a named group.
    /// </summary>
    /// <param name="format">A format spoken with the two values, in order, and nothing else.</param>
    private static string ReadingOf(string format)
        => Regex.Escape(format)
                .Replace(Regex.Escape("{0}"), "(?<position>\\d+)", StringComparison.Ordinal)
                .Replace(Regex.Escape("{1}"), ".+", StringComparison.Ordinal);
}
