namespace BriroTor.Domain.Messages;

/// <summary>
/// A number of bytes, written for a reader with the largest unit that keeps it at one or more:
/// 512 B, 1.5 KB, 3 MB.
/// </summary>
/// <param name="Bytes">The number of bytes.</param>
public readonly record struct MessageSize(long Bytes)
{
    /// <summary>The units, each 1024 of the one before.</summary>
    private static readonly string[] Units = ["B", "KB", "MB", "GB", "TB"];

    /// <summary>
    /// The size in the largest unit it reaches, with at most one decimal in
    /// <paramref name="provider"/>'s digits: 1536 bytes give "1.5 KB", 1023 give "1023 B".
    /// </summary>
    public string ToString(IFormatProvider? provider)
    {
        double shown = Bytes;
        var unit = 0;
        while (Math.Abs(shown) >= 1024 && unit < Units.Length - 1)
        {
            shown /= 1024;
            unit++;
        }

        return string.Format(provider, "{0:0.#} {1}", shown, Units[unit]);
    }

    /// <inheritdoc/>
    public override string ToString() => ToString(System.Globalization.CultureInfo.InvariantCulture);
}
