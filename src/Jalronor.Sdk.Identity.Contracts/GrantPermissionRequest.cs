namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Command to grant one permission to a site member.
/// </summary>
public sealed record GrantPermissionRequest
{
    /// <summary>
    /// Permission to grant.
    /// </summary>
    public string? Permission { get; init; }

    /// <summary>
    /// Level to grant; absent when the permission is just on/off.
    /// </summary>
    public string? Level { get; init; }

    /// <inheritdoc />
    public override string ToString() =>
        $"GrantPermissionRequest {{ Permission = {Permission}, Level = {Level} }}";
}
