using Jalronor.Sdk.Identity.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Federation;

/// <summary>
/// Refit declaration of the enterprise federation endpoints — the connection,
/// the claimable domains against it, and their verification. Every route
/// carries the application and the tenant headers.
/// </summary>
internal interface IFederationApi
{
    /// <summary>The tenant's federation connection.</summary>
    [Get(".")]
    Task<IApiResponse<FederationResponse>> FederationAsync(
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Record or update the federation connection.</summary>
    [Put(".")]
    Task<IApiResponse<FederationResponse>> WriteAsync(
        [Body] WriteFederationRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Remove the federation connection.</summary>
    [Delete(".")]
    Task<IApiResponse> TurnOffAsync(
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>The tenant's claimed domains.</summary>
    [Get("./domains")]
    Task<IApiResponse<FederationDomainsResponse>> DomainsAsync(
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Claim a domain against the connection.</summary>
    [Post("./domains")]
    Task<IApiResponse<FederationDomainResponse>> ClaimAsync(
        [Body] ClaimDomainRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Verify a claimed domain.</summary>
    [Post("./domains/{domain}/verify")]
    Task<IApiResponse<FederationDomainResponse>> VerifyAsync(
        string domain, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Drop a claimed domain.</summary>
    [Delete("./domains/{domain}")]
    Task<IApiResponse> DropAsync(
        string domain, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);
}
