using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The full access picture for one member: the roles their access is routed through, the access those
/// roles carry, what was granted and revoked directly, and the effective result.
/// </summary>
public sealed record MemberAccessResponse
{
    public required UserId UserId { get; init; }

    public IReadOnlyList<string> Roles { get; init; } = [];

    public IReadOnlyList<HeldAccessResponse> FromRoles { get; init; } = [];

    public IReadOnlyList<HeldAccessResponse> Granted { get; init; } = [];

    /// <summary>
    /// Revoked holds bare permission names with no level, unlike the other access lists.
    /// </summary>
    public IReadOnlyList<string> Revoked { get; init; } = [];

    public IReadOnlyList<HeldAccessResponse> Effective { get; init; } = [];

    public override string ToString() =>
        $"{nameof(MemberAccessResponse)} {{ {nameof(UserId)} = {Identifier.ToCanonicalString(UserId)}, {nameof(Roles)} = {string.Join(", ", Roles)} }}";
}
