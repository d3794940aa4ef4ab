using System;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A reset's transit URL plus its confirmation credential.
/// </summary>
public sealed record ResetExchangeResponse
{
    /// <summary>The transit URL path — the shareable link.</summary>
    public required string TransitUrl { get; init; }

    /// <summary>The confirmation credential — a stateless signed token.</summary>
    public required string Credentials { get; init; }

    /// <summary>When the credential can no longer be redeemed.</summary>
    public required DateTimeOffset ExpiresOn { get; init; }
}
