using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Identity.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Tenants;

/// <summary>
/// The tenant routes, declared as the app's own assembly carries them:
/// every path is relative to the `tenants` route prefix on the
/// identity's base address, with the calling app named per request as
/// `X-Jalronor-App`.
/// </summary>
internal interface ITenantsApi
{
    /// <summary>The app's tenants in a page; `search` narrows the list.</summary>
    [Get(".")]
    Task<IApiResponse<TenantsResponse>> TenantsAsync(
        int? page = null,
        int? size = null,
        string? search = null,
        [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>A tenant, by id.</summary>
    [Get("./{id}")]
    Task<IApiResponse<TenantResponse>> TenantAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);
}
