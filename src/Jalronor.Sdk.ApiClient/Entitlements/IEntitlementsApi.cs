/*
 * Declares the entitlement routes for Refit: reading the catalog and a tenant's entitlements,
 * assigning a plan, and granting or revoking single features by id, with app and tenant sent as
 * headers.
 */
using Jalronor.Sdk.Entitlements.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Entitlements;

/// <summary>Refit declaration of the app-side entitlement endpoints.</summary>
internal interface IEntitlementsApi
{
    [Get("./catalog")]
    Task<IApiResponse<CatalogResponse>> CatalogAsync([Header("X-Jalronor-App")] string? app = null, CancellationToken cancellationToken = default);

    [Get("./tenant")]
    Task<IApiResponse<TenantEntitlementResponse>> TenantAsync(
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    [Post("./plan")]
    Task<IApiResponse> AssignPlanAsync([Body] AssignPlanRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Grant and revoke use the same ./features/{id} path with no body; POST adds the feature,
    /// DELETE removes it, and both return only a status.
    /// </summary>
    [Post("./features/{id}")]
    Task<IApiResponse> GrantFeatureAsync(string id, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    [Delete("./features/{id}")]
    Task<IApiResponse> RevokeFeatureAsync(string id, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);
}
