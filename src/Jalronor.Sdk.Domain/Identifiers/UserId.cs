/*
 * Wraps an account's Guid; Parse and TryParse accept exactly the "D" form ToString writes, so a
 * value comes back unchanged from its text.
 */
namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies a person's account.</summary>
public readonly record struct UserId(Guid Value) : IIdentifier<UserId>
{

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static UserId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<UserId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out UserId result) =>
        Identifier.TryParse(s, out result);
}
