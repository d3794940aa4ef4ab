/*
 * Wraps a Guid as a typed connection identifier, with its text form and parsing delegated to the
 * shared Identifier helpers.
 */
using System;
using Jalronor.Sdk.Domain.Identifiers;

namespace BriroTor.Domain.Connections;

public readonly record struct ConnectionId(Guid Value) : IIdentifier<ConnectionId>
{
    public override string ToString() =>
        Identifier.ToCanonicalString(this);

    /// <summary>
    /// The provider goes unused, so parsing reads the same whatever culture is passed.
    /// </summary>
    public static ConnectionId Parse(string s, IFormatProvider? provider) =>
        Identifier.Parse<ConnectionId>(s);

    public static bool TryParse(
        string? s, IFormatProvider? provider, out ConnectionId result) =>
        Identifier.TryParse(s, out result);
}
