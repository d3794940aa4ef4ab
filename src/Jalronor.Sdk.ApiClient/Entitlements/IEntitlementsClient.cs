/*
 * Public entitlements contract covering the catalog, a tenant's entitlements, plan assignment,
 * feature grants and revokes, and a feature check. Each operation has one abstract member that
 * takes app and tenant. Default interface overloads fill the omitted arguments with null, so an
 * implementer writes only the full forms. Feature checks take a string id, and an enum overload
 * converts its value to that id first.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Entitlements.Contracts;

namespace Jalronor.Sdk.ApiClient.Entitlements;

public interface IEntitlementsClient
{
    /// <summary>
    /// The app may be null, in which case the request is sent without one.
    /// </summary>
    Task<ApiResult<CatalogResponse>> CatalogAsync(string? app, CancellationToken cancellationToken);

    /// <summary>
    /// Passes null for app.
    /// </summary>
    public Task<ApiResult<CatalogResponse>> CatalogAsync(CancellationToken cancellationToken) => CatalogAsync(app: null, cancellationToken);

    Task<ApiResult<TenantEntitlementResponse>> TenantAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>
    /// Passes null for tenant and keeps the app that was given.
    /// </summary>
    public Task<ApiResult<TenantEntitlementResponse>> TenantAsync(string? app, CancellationToken cancellationToken) => TenantAsync(app, tenant: null, cancellationToken);

    /// <summary>
    /// Chains through the overload above, so both app and tenant end up null.
    /// </summary>
    public Task<ApiResult<TenantEntitlementResponse>> TenantAsync(CancellationToken cancellationToken) => TenantAsync(app: null, cancellationToken);

    /// <summary>
    /// A plan change, grant or revoke made through this interface affects the entitlements that
    /// TenantAsync and HasFeatureAsync report afterwards.
    /// </summary>
    Task<ApiResult> AssignPlanAsync(AssignPlanRequest request, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult> AssignPlanAsync(AssignPlanRequest request, string? app, CancellationToken cancellationToken) => AssignPlanAsync(request, app, tenant: null, cancellationToken);

    /// <summary>
    /// Chains through the three-argument overload, so both app and tenant are null.
    /// </summary>
    public Task<ApiResult> AssignPlanAsync(AssignPlanRequest request, CancellationToken cancellationToken) => AssignPlanAsync(request, app: null, cancellationToken);

    Task<ApiResult> GrantFeatureAsync(string featureId, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult> GrantFeatureAsync(string featureId, string? app, CancellationToken cancellationToken) => GrantFeatureAsync(featureId, app, tenant: null, cancellationToken);

    public Task<ApiResult> GrantFeatureAsync(string featureId, CancellationToken cancellationToken) => GrantFeatureAsync(featureId, app: null, cancellationToken);

    Task<ApiResult> RevokeFeatureAsync(string featureId, string? app, Guid? tenant, CancellationToken cancellationToken);

    public Task<ApiResult> RevokeFeatureAsync(string featureId, string? app, CancellationToken cancellationToken) => RevokeFeatureAsync(featureId, app, tenant: null, cancellationToken);

    public Task<ApiResult> RevokeFeatureAsync(string featureId, CancellationToken cancellationToken) => RevokeFeatureAsync(featureId, app: null, cancellationToken);

    /// <summary>Whether the current tenant is entitled to a feature — the typed overload for a feature enum.</summary>
    public Task<bool> HasFeatureAsync<TFeature>(TFeature feature, CancellationToken cancellationToken)
        where TFeature : struct, Enum => HasFeatureAsync(EntitlementNaming.Of(feature), cancellationToken);

    /// <summary>
    /// The only feature-check member an implementer must write. The enum overload converts its
    /// value with EntitlementNaming.Of and then calls this one.
    /// </summary>
    Task<bool> HasFeatureAsync(string featureId, CancellationToken cancellationToken);
}
