using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// A named action as an administrator sees it.
/// </summary>
public sealed record PermissionResponse
{
    /// <summary>
    /// <c>product.action</c>.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// What the permission is for, for the screen that lists it.
    /// </summary>
    public required string Description { get; init; }

    /// <summary>
    /// The level a newly created role is given for this permission.
    /// </summary>
    public required string DefaultLevel { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(PermissionResponse)} {{ {nameof(Name)} = {Name} }}";
}
