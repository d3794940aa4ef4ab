using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Tenants;

/// <summary>
/// Implementation of <see cref="ITenantsClient"/> backed by the registered
/// <see cref="ITenantsApi"/>, mapping every outcome to an <see cref="ApiResult"/>.
/// </summary>
internal sealed class TenantsClient : ITenantsClient
{
    private readonly ITenantsApi _api;

    /// <summary>
    /// Creates a client over the given raw tenants API.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="api"/> is <see langword="null"/>.</exception>
    public TenantsClient(ITenantsApi api)
    {
        // Checked here so a missing API fails when the client is built, not at its first call.
        ArgumentNullException.ThrowIfNull(api);
        _api = api;
    }

    /// <inheritdoc />
    public async Task<ApiResult<TenantsResponse>> TenantsAsync(
        int? page, int? size, string? search, string? app, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.TenantsAsync(page, size, search, app, cancellationToken))
            .ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<ApiResult<TenantResponse>> TenantAsync(
        Guid tenantId, string? app, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.TenantAsync(tenantId, app, cancellationToken))
            .ConfigureAwait(false);
}
