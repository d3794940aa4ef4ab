/*
 * Each federation operation has one abstract member taking app and tenant, plus two default
 * overloads. The middle overload passes null for tenant. The shortest passes null for app and
 * chains through the middle one, so both end up null. An implementer therefore writes only the
 * seven four-argument members, and every shorter call lands on one of them.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Federation;

/// <summary>
/// Managing federation — how people from the tenant's outside world sign in, and claiming, verifying and dropping
/// the tenant's email domains.
/// </summary>
public interface IFederationClient
{
    /// <summary>
    /// Reads the current federation settings for the given app and tenant. Null values are passed
    /// through as they are.
    /// </summary>
    Task<ApiResult<FederationResponse>> FederationAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>
    /// Passes null for tenant and keeps the given app.
    /// </summary>
    public Task<ApiResult<FederationResponse>> FederationAsync(string? app, CancellationToken cancellationToken) =>
        FederationAsync(app, tenant: null, cancellationToken);

    /// <summary>
    /// Both app and tenant become null by way of the two-argument overload.
    /// </summary>
    public Task<ApiResult<FederationResponse>> FederationAsync(CancellationToken cancellationToken) =>
        FederationAsync(app: null, cancellationToken);

    /// <summary>
    /// Returns the resulting FederationResponse rather than a bare success.
    /// </summary>
    Task<ApiResult<FederationResponse>> WriteAsync(WriteFederationRequest request, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult<FederationResponse>> WriteAsync(WriteFederationRequest request, string? app, CancellationToken cancellationToken) =>
        WriteAsync(request, app, tenant: null, cancellationToken);

    public Task<ApiResult<FederationResponse>> WriteAsync(WriteFederationRequest request, CancellationToken cancellationToken) =>
        WriteAsync(request, app: null, cancellationToken);

    /// <summary>
    /// Returns an untyped ApiResult, so only success or failure is reported.
    /// </summary>
    Task<ApiResult> TurnOffAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult> TurnOffAsync(string? app, CancellationToken cancellationToken) => TurnOffAsync(app, tenant: null, cancellationToken);

    public Task<ApiResult> TurnOffAsync(CancellationToken cancellationToken) => TurnOffAsync(app: null, cancellationToken);

    /// <summary>
    /// Lists the domains, in contrast to the single-domain result returned by ClaimAsync and
    /// VerifyAsync.
    /// </summary>
    Task<ApiResult<FederationDomainsResponse>> DomainsAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult<FederationDomainsResponse>> DomainsAsync(string? app, CancellationToken cancellationToken) => DomainsAsync(app, tenant: null, cancellationToken);

    public Task<ApiResult<FederationDomainsResponse>> DomainsAsync(CancellationToken cancellationToken) => DomainsAsync(app: null, cancellationToken);

    /// <summary>
    /// The domain must not be null. The implementation throws before any request is sent.
    /// </summary>
    Task<ApiResult<FederationDomainResponse>> ClaimAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult<FederationDomainResponse>> ClaimAsync(string domain, string? app, CancellationToken cancellationToken) => ClaimAsync(domain, app, tenant: null, cancellationToken);

    public Task<ApiResult<FederationDomainResponse>> ClaimAsync(string domain, CancellationToken cancellationToken) => ClaimAsync(domain, app: null, cancellationToken);

    /// <summary>
    /// Takes the same arguments as ClaimAsync and returns the same response type.
    /// </summary>
    Task<ApiResult<FederationDomainResponse>> VerifyAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult<FederationDomainResponse>> VerifyAsync(string domain, string? app, CancellationToken cancellationToken) => VerifyAsync(domain, app, tenant: null, cancellationToken);

    public Task<ApiResult<FederationDomainResponse>> VerifyAsync(string domain, CancellationToken cancellationToken) => VerifyAsync(domain, app: null, cancellationToken);

    /// <summary>
    /// Like TurnOffAsync, this reports only success or failure.
    /// </summary>
    Task<ApiResult> DropAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult> DropAsync(string domain, string? app, CancellationToken cancellationToken) => DropAsync(domain, app, tenant: null, cancellationToken);

    /// <summary>
    /// Chains through the three-argument overload, so app and tenant are both null.
    /// </summary>
    public Task<ApiResult> DropAsync(string domain, CancellationToken cancellationToken) => DropAsync(domain, app: null, cancellationToken);
}
