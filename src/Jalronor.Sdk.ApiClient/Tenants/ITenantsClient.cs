using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Tenants;

/// <summary>
/// The calls this library makes to the tenants directory.
/// </summary>
public interface ITenantsClient
{
    /// <summary>
    /// Reads tenants a page at a time, optionally narrowed to one <paramref name="search"/>.
    /// </summary>
    Task<ApiResult<TenantsResponse>> TenantsAsync(
        int? page, int? size, string? search, string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="TenantsAsync(int?, int?, string?, string?, CancellationToken)" />
    Task<ApiResult<TenantsResponse>> TenantsAsync(
        int? page, int? size, string? search, CancellationToken cancellationToken) =>
        TenantsAsync(page, size, search, app: null, cancellationToken);

    /// <summary>
    /// Reads one tenant by id.
    /// </summary>
    Task<ApiResult<TenantResponse>> TenantAsync(
        Guid tenantId, string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="TenantAsync(Guid, string?, CancellationToken)" />
    Task<ApiResult<TenantResponse>> TenantAsync(Guid tenantId, CancellationToken cancellationToken) =>
        TenantAsync(tenantId, app: null, cancellationToken);
}
