/*
 * Wraps the entitlements API so that each call returns an ApiResult, and keeps a tenant's
 * entitlements in a KeptEntitlements store. TenantAsync answers from that store when it can, and
 * goes to the API otherwise. AssignPlanAsync, GrantFeatureAsync and RevokeFeatureAsync each call
 * Forget on the store once their request ends, so the next read goes back to the server.
 * HasFeatureAsync is built on TenantAsync, so it reads from the same store.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Entitlements.Contracts;

namespace Jalronor.Sdk.ApiClient.Entitlements;

internal sealed class EntitlementsClient : IEntitlementsClient
{
    private readonly IEntitlementsApi _api;
    /// <summary>
    /// The caller supplies this store. It is keyed by app and tenant when read or filled, but by
    /// app alone when forgotten.
    /// </summary>
    private readonly KeptEntitlements _kept;

    public EntitlementsClient(IEntitlementsApi api, KeptEntitlements kept)
    {
        ArgumentNullException.ThrowIfNull(api);
        ArgumentNullException.ThrowIfNull(kept);
        _api = api;
        _kept = kept;
    }

    public async Task<ApiResult<CatalogResponse>> CatalogAsync(string? app, CancellationToken cancellationToken) =>
        await _api.CatalogAsync(app, cancellationToken).AsResultAsync<CatalogResponse>().ConfigureAwait(false);

    public async Task<ApiResult<TenantEntitlementResponse>> TenantAsync(string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        // A tenant's entitled features are kept once read, and thrown away when this client changes a plan or a
        // feature. Never kept when the server didn't send them — a transient failure would otherwise pin an empty set.
        if (_kept.Read(app, tenant) is { } kept)
        {
            return ApiResult<TenantEntitlementResponse>.Success(kept);
        }

        var result = await _api.TenantAsync(app, tenant, cancellationToken).AsResultAsync<TenantEntitlementResponse>().ConfigureAwait(false);
        // A result is kept only when it succeeded and carries a non-null value. Failures and null
        // values are returned without being stored.
        if (result is { IsSuccess: true, Value: { } response })
        {
            _kept.Keep(app, tenant, response);
        }

        return result;
    }

    public async Task<ApiResult> AssignPlanAsync(AssignPlanRequest request, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // The finally block calls Forget whether the call returns success, returns a failure,
        // throws or is cancelled. A write that failed on the client side may still have reached
        // the server.
        try
        {
            return await _api.AssignPlanAsync(request, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
        }
        finally
        {
            // Forget is given only the app, not the tenant.
            _kept.Forget(app);
        }
    }

    public async Task<ApiResult> GrantFeatureAsync(string featureId, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(featureId);

        try
        {
            return await _api.GrantFeatureAsync(featureId, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
        }
        finally
        {
            _kept.Forget(app);
        }
    }

    public async Task<ApiResult> RevokeFeatureAsync(string featureId, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(featureId);

        try
        {
            return await _api.RevokeFeatureAsync(featureId, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
        }
        finally
        {
            _kept.Forget(app);
        }
    }

    public async Task<bool> HasFeatureAsync(string featureId, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(featureId);

        // Passing app null and default (null) tenant targets the default app and tenant. The
        // answer may come from the store.
        var result = await TenantAsync(app: null, tenant: default, cancellationToken).ConfigureAwait(false);
        // Yields false when Value is null, as on a failed read, and when no Id matches exactly.
        // The match is ordinal, so "Reports" does not match "reports".
        return result.Value?.Features.Any(feature => string.Equals(
            feature.Id,
            featureId,
            StringComparison.Ordinal)) == true;
    }
}
