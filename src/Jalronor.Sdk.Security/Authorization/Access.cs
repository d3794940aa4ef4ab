namespace Jalronor.Sdk.Security.Authorization;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// A permission at a level: what a request takes, or what a grant holds.
/// </summary>
/// <remarks>
/// <para>
/// Written as text in the form <c>permission:level</c>, such as <c>jalronor.billing:write</c>; the
/// level is read whatever its case and written in lower case.
/// </para>
/// </remarks>
public readonly record struct Access : IParsable<Access>
{
    /// <summary>
    /// Gets the permission's name.
    /// </summary>
    public required string Permission { get; init; }

    /// <summary>
    /// Gets how much of the permission.
    /// </summary>
    public required AccessLevel Level { get; init; }

    /// <summary>
    /// Determines whether this access reaches the level asked for.
    /// </summary>
    /// <param name="required">The level asked for.</param>
    /// <returns>true when this level is that level or one above it.</returns>
    public bool Satisfies(AccessLevel required) => Level >= required;

    /// <inheritdoc />
    public override string ToString() => Permission + ":" + Level.ToString().ToLowerInvariant();

    /// <inheritdoc />
    public static Access Parse(string s, IFormatProvider? provider) =>
        TryParse(s, provider, out var access)
            ? access
            : throw new FormatException($"'{s}' is not an access written as permission:level.");

    /// <inheritdoc />
    public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, out Access result)
    {
        result = default;
        var colon = s?.LastIndexOf(':') ?? -1;
        if (colon <= 0)
        {
            return false;
        }

        // Only a level's own name is read: a number, or names joined by commas, would be read as
        // another level.
        var level = s![(colon + 1)..];
        var name = Enum.GetNames<AccessLevel>()
            .FirstOrDefault(named => string.Equals(named, level, StringComparison.OrdinalIgnoreCase));
        if (name is null)
        {
            return false;
        }

        result = new Access { Permission = s[..colon], Level = Enum.Parse<AccessLevel>(name) };
        return true;
    }
}
