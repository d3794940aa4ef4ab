/*
 * A session's Guid, typed apart.
 */
namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies a signed-in session.</summary>
public readonly record struct SessionId(Guid Value) : IIdentifier<SessionId>
{

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static SessionId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<SessionId>(s);

    /// <summary>
    /// Returns false and a default SessionId for null or any text not in hyphenated Guid form, and
    /// never reads the provider.
    /// </summary>
    public static bool TryParse(
        string? s, IFormatProvider? provider, out SessionId result) =>
        Identifier.TryParse(s, out result);
}
