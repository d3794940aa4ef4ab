using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Response for <c>GET app/persons/person</c> — the authenticated App-audience user's own membership.</summary>
public sealed record PersonOfTheAppResponse
{
    public required TenantId TenantId { get; init; }
    public required MemberResponse Person { get; init; }

    /// <summary>
    /// Person prints through its own ToString, so any masking of its fields must live in
    /// MemberResponse.
    /// </summary>
    public override string ToString() => $"{nameof(PersonOfTheAppResponse)} {{ {nameof(TenantId)} = {Identifier.ToCanonicalString(TenantId)}, {nameof(Person)} = {Person} }}";
}
