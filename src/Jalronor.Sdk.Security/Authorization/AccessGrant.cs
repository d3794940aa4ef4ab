namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// What a person is allowed to do: the accesses they hold.
/// </summary>
public sealed class AccessGrant
{
    private readonly IReadOnlyList<Access> _held;

    /// <summary>
    /// Initializes a new instance of the <see cref="AccessGrant"/> class.
    /// </summary>
    /// <param name="held">The accesses held.</param>
    public AccessGrant(IEnumerable<Access> held)
    {
        ArgumentNullException.ThrowIfNull(held);
        _held = [.. held];
    }

    /// <summary>
    /// Determines whether the grant allows an access.
    /// </summary>
    /// <param name="access">The access asked for.</param>
    /// <returns>true when an access held names the same permission at that level or above.</returns>
    public bool Allows(Access access) =>
        _held.Any(held => string.Equals(held.Permission, access.Permission, StringComparison.Ordinal)
            && held.Satisfies(access.Level));
}
