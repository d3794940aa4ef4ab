/*
 * Implements IFederationClient by passing each call to IFederationApi with app and tenant
 * unchanged, then converting the response with AsResultAsync. It holds no state other than the
 * API, so each call reaches the server. String and request arguments are checked for null before
 * any request is made, and throw ArgumentNullException instead of returning a failed result.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Federation;

internal sealed class FederationClient : IFederationClient
{
    /// <summary>
    /// The only dependency, set once in the constructor.
    /// </summary>
    private readonly IFederationApi _api;

    public FederationClient(IFederationApi api)
    {
        ArgumentNullException.ThrowIfNull(api);
        _api = api;
    }

    public async Task<ApiResult<FederationResponse>> FederationAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.FederationAsync(app, tenant, cancellationToken).AsResultAsync<FederationResponse>().ConfigureAwait(false);

    public async Task<ApiResult<FederationResponse>> WriteAsync(WriteFederationRequest request, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await _api.WriteAsync(request, app, tenant, cancellationToken).AsResultAsync<FederationResponse>().ConfigureAwait(false);
    }

    /// <summary>
    /// Uses the untyped AsResultAsync, because only success or failure is reported and no response
    /// body is read.
    /// </summary>
    public async Task<ApiResult> TurnOffAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.TurnOffAsync(app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);

    public async Task<ApiResult<FederationDomainsResponse>> DomainsAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.DomainsAsync(app, tenant, cancellationToken).AsResultAsync<FederationDomainsResponse>().ConfigureAwait(false);

    public async Task<ApiResult<FederationDomainResponse>> ClaimAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(domain);

        // Claiming sends the domain inside a ClaimDomainRequest body. Verifying and dropping pass
        // the domain string straight to the API.
        return await _api.ClaimAsync(new ClaimDomainRequest { Domain = domain }, app, tenant, cancellationToken)
            .AsResultAsync<FederationDomainResponse>().ConfigureAwait(false);
    }

    public async Task<ApiResult<FederationDomainResponse>> VerifyAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(domain);

        return await _api.VerifyAsync(domain, app, tenant, cancellationToken).AsResultAsync<FederationDomainResponse>().ConfigureAwait(false);
    }

    public async Task<ApiResult> DropAsync(string domain, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(domain);

        // Like TurnOffAsync, this returns an untyped ApiResult.
        return await _api.DropAsync(domain, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }
}
