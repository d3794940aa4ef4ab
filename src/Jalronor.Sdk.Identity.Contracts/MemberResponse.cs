using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// One member of the tenant: a user's account and memberships, in the shape the management
/// endpoints return.
/// </summary>
public sealed record MemberResponse
{
    /// <summary>
    /// The user's identifier.
    /// </summary>
    public required UserId UserId { get; init; }

    /// <summary>
    /// The user's email address.
    /// </summary>
    public required string Email { get; init; }

    /// <summary>
    /// The user's display name.
    /// </summary>
    public required string DisplayName { get; init; }

    /// <summary>
    /// The lifecycle state of the user's membership in this tenant.
    /// </summary>
    public required string Status { get; init; }

    /// <summary>
    /// The roles granted to the user in this tenant.
    /// </summary>
    public IReadOnlyList<string> Roles { get; init; } = [];

    /// <inheritdoc />
    public override string ToString() =>
        $"{nameof(MemberResponse)} {{ {nameof(UserId)} = {Identifier.ToCanonicalString(UserId)}, {nameof(Status)} = {Status} }}";
}
