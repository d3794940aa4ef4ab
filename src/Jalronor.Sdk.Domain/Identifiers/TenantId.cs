namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>Identifies a tenant, the organisation work is done for.</summary>
public readonly record struct TenantId(Guid Value) : IIdentifier<TenantId>
{
    /// <summary>Gets a value indicating whether this is the empty identifier, which names no tenant.</summary>
    public bool IsEmpty => Value == Guid.Empty;

    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    public static TenantId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<TenantId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out TenantId result) =>
        Identifier.TryParse(s, out result);
}
