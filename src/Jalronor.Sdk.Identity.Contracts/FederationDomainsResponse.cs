using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// List of Federation email-domain claims.
/// </summary>
/// <param name="Domains">Ordered by claim creation date, oldest first.</param>
public sealed record FederationDomainsResponse
{
    /// <summary>
    /// Ordered by claim creation date, oldest first.
    /// </summary>
    public required IReadOnlyList<FederationDomainResponse> Domains { get; init; }
}
