using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Jalronor.Sdk.Domain;

using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Names a clone of a connection: the original numbered with the first copy number
/// whose name is not already taken by a saved connection.
/// </summary>
internal static class ConnectionCopyName
{
    /// <summary>
    /// Returns the next copy of <paramref name="original"/> numbered past everything
    /// in <paramref name="taken"/>, shortened as far as the number needs so the copy
    /// still fits a name.
    /// </summary>
    /// <remarks>
    /// The original is shortened rather than overflowed, so the copy lands within the
    /// 100 characters a name may be.
    /// </remarks>
    public static ConnectionName Of(ConnectionName original, IReadOnlyCollection<ConnectionName> taken)
    {
        // Numbering starts at 1, unlike for arrivals, so a copy is always numbered even when the
        // original's own name is free.
        for (var number = 1;; number++)
        {
            var candidate = Numbered(original.Value, number);
            if (taken.Any(name => name.IsTheSameAs(candidate))) continue;

            return candidate;
        }
    }

    /// <summary>
    /// Returns <paramref name="original"/> numbered with <paramref name="number"/>
    /// in the translated form the user interface says that in, shortened to the 100
    /// characters such a copy may be.
    /// </summary>
    /// <remarks>
    /// The first copy has a translated form of its own; every later one shares another.
    /// </remarks>
    private static ConnectionName Numbered(string original, int number)
    {
        var culture = CultureInfo.CurrentUICulture;
        var format = number is 1
            ? Texts.GetString("ConnectionCopy_First", culture)!
            : Texts.GetString("ConnectionCopy_Numbered", culture)!;

        // The prefix is measured in the translated form rather than counted: the
        // original is shortened to what is left of the 100 characters the whole copy
        // may be.
        var overhead = string.Format(culture, format, string.Empty, number).Length;
        // Measured again for each number, since the format changes after the first copy and longer
        // numbers leave less room.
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
        // Same rule as for arrivals: the cut may end one character short so a surrogate pair is
        // not split.
        if (length > 0 && char.IsHighSurrogate(text[length - 1])) length--;

        return text[..length].TrimEnd();
    }

    private static readonly System.Resources.ResourceManager Texts = new(
        "BriroTor.Application.Resources.Connections.ConnectionCopyName",
        typeof(ConnectionCopyName).Assembly);
}
