/*
 * Keeps a subject's Guid in its own type, so it cannot stand where another identifier is expected;
 * its text is the lower-case hyphenated Guid.
 */
namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies a subject the identity service knows.</summary>
public readonly record struct SubjectId(Guid Value) : IIdentifier<SubjectId>
{

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static SubjectId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<SubjectId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out SubjectId result) =>
        Identifier.TryParse(s, out result);
}
