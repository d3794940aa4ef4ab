/*
 * Gives a role's Guid its own type: ToString writes the canonical form, and Parse accepts only
 * that form and throws FormatException otherwise.
 */
namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies a role within a tenant.</summary>
public readonly record struct RoleId(Guid Value) : IIdentifier<RoleId>
{

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static RoleId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<RoleId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out RoleId result) =>
        Identifier.TryParse(s, out result);
}
