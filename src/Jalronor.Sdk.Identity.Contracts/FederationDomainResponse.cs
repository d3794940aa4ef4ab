using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Public Federation email-domain claim state.
/// </summary>
/// <param name="Domain">Email domain configured by an Admin.</param>
/// <param name="Record">TXT record name where the Admin publishes the token.</param>
/// <param name="Value">App-generated TXT record value.</param>
/// <param name="Verified">Whether the latest DNS check matched.</param>
/// <param name="ClaimedOn">When an Admin claimed the domain.</param>
/// <param name="VerifiedOn">Most recent successful DNS check.</param>
public sealed record FederationDomainResponse
{
    /// <summary>
    /// Email domain configured by an Admin.
    /// </summary>
    public required string Domain { get; init; }

    /// <summary>
    /// TXT record name where the Admin publishes the token.
    /// </summary>
    public required string Record { get; init; }

    /// <summary>
    /// App-generated TXT record value.
    /// </summary>
    public required string Value { get; init; }

    /// <summary>
    /// Whether the latest DNS check matched.
    /// </summary>
    public required bool Verified { get; init; }

    /// <summary>
    /// When an Admin claimed the domain.
    /// </summary>
    public required DateTimeOffset ClaimedOn { get; init; }

    /// <summary>
    /// Most recent successful DNS check.
    /// </summary>
    public DateTimeOffset? VerifiedOn { get; init; }
}
