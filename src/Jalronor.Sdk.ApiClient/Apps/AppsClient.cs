/*
 * Checks each appcatalog call's arguments, then forwards them to IAppsApi with the acting app
 * passed through unchanged, so null stays null. ApiResults.AsResultAsync turns each api task into
 * an ApiResult. The argument checks come first in every method, so no api call starts for a
 * rejected argument.
 */
namespace Jalronor.Sdk.ApiClient.Apps;

using Jalronor.Sdk.AppCatalog.Contracts;
using Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// The appcatalog client, behind its port.
/// </summary>
internal sealed class AppsClient(IAppsApi api) : IAppsClient
{
    /// <summary>
    /// The null check here makes a missing api fail when the client is built rather than on its
    /// first call.
    /// </summary>
    private readonly IAppsApi _api = api ?? throw new ArgumentNullException(nameof(api));

    /// <summary>
    /// With no slug or request to check, the listing call goes straight to the api.
    /// </summary>
    public async Task<ApiResult<RegisteredAppsResponse>> AppsAsync(string? app, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.AppsAsync(app, cancellationToken)).ConfigureAwait(false);

    public async Task<ApiResult<RegisteredAppResponse>> RegisterAsync(RegisterAppRequest request, string? app, CancellationToken cancellationToken)
    {
        // Because this runs inside an async method, the thrown exception faults the returned task.
        // It never becomes an ApiResult, since AsResultAsync is not yet reached.
        ArgumentNullException.ThrowIfNull(request);
        return await ApiResults.AsResultAsync(_api.RegisterAsync(request, app, cancellationToken)).ConfigureAwait(false);
    }

    public async Task<ApiResult<RegisteredAppResponse>> ChangeConnectionAsync(string slug, ChangeConnectionRequest request, string? app, CancellationToken cancellationToken)
    {
        // A slug of only whitespace is rejected the same way as a null or empty one.
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        ArgumentNullException.ThrowIfNull(request);
        return await ApiResults.AsResultAsync(_api.ChangeConnectionAsync(slug, request, app, cancellationToken)).ConfigureAwait(false);
    }

    public async Task<ApiResult<RegisteredAppResponse>> RenameAsync(string slug, RenameAppRequest request, string? app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        ArgumentNullException.ThrowIfNull(request);
        return await ApiResults.AsResultAsync(_api.RenameAsync(slug, request, app, cancellationToken)).ConfigureAwait(false);
    }

    public async Task<ApiResult<RegisteredAppResponse>> ArchiveAsync(string slug, string? app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        return await ApiResults.AsResultAsync(_api.ArchiveAsync(slug, app, cancellationToken)).ConfigureAwait(false);
    }

    public async Task<ApiResult<RegisteredAppResponse>> RestoreAsync(string slug, string? app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        return await ApiResults.AsResultAsync(_api.RestoreAsync(slug, app, cancellationToken)).ConfigureAwait(false);
    }

    public async Task<ApiResult<AppReadinessResponse>> ReadinessAsync(string slug, string? app, CancellationToken cancellationToken)
    {
        // The readiness check takes no request body, so the slug is the only argument checked.
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        return await ApiResults.AsResultAsync(_api.ReadinessAsync(slug, app, cancellationToken)).ConfigureAwait(false);
    }
}
