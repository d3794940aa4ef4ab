using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// One open session of the tenant, with who holds it.
/// </summary>
public sealed record OpenSessionOfTheAppResponse
{
    /// <summary>
    /// The tenant.
    /// </summary>
    public required TenantId TenantId { get; init; }

    /// <summary>
    /// The person.
    /// </summary>
    public required MemberResponse Person { get; init; }

    /// <summary>
    /// The session.
    /// </summary>
    public required SessionResponse Session { get; init; }

    /// <inheritdoc />
    public override string ToString() =>
        $"{nameof(OpenSessionOfTheAppResponse)} {{ {nameof(TenantId)} = {Identifier.ToCanonicalString(TenantId)}, {nameof(Session)} = {Session} }}";
}
