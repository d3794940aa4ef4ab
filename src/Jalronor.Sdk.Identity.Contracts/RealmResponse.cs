namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Public, unauthenticated answer to "how does this address sign in?"
/// <see cref="Domain"/> is echoed as a normalized <em>key</em> — never "unknown": an unused address
/// and a nonexistent host are one string, and an "unknown" answer is the oracle that would tell a
/// caller which is which.
/// </summary>
public sealed record RealmResponse
{
    public required string Domain { get; init; }
    /// <summary>
    /// Federated and AcceptsPassword are independent flags; the shape allows both or neither.
    /// </summary>
    public required bool Federated { get; init; }
    /// <summary>
    /// A plain nullable string here, not the typed TenantId other responses use.
    /// </summary>
    public string? TenantId { get; init; }
    public required bool AcceptsPassword { get; init; }
    public required IReadOnlyList<ExternalProviderResponse> Providers { get; init; }
}
