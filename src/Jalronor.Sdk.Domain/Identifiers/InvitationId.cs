/*
 * Wraps an invitation's Guid in its own type, written as the lower-case hyphenated Guid; parsing
 * ignores the format provider and accepts only that form.
 */
namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies an invitation to join a tenant.</summary>
public readonly record struct InvitationId(Guid Value) : IIdentifier<InvitationId>
{

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static InvitationId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<InvitationId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out InvitationId result) =>
        Identifier.TryParse(s, out result);
}
