/*
 * Declares the app registry routes for Refit, which builds the HTTP client from these attributes:
 * the slug fills the path, request objects become the JSON body and the app string is sent as a
 * header. Each method returns IApiResponse, so a non-success status comes back as a result to
 * inspect rather than as an exception.
 */
using Jalronor.Sdk.AppCatalog.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Apps;

/// <summary>
/// Refit declaration of the app registry endpoints; unlike the billing routes, every call here
/// requires the "X-Jalronor-App" header.
/// </summary>
internal interface IAppsApi
{
    /// <summary>
    /// The "." route targets the base address itself; GET lists the registered apps and the POST
    /// below registers one on the same address.
    /// </summary>
    [Get(".")]
    Task<IApiResponse<RegisteredAppsResponse>> AppsAsync([Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    [Post(".")]
    Task<IApiResponse<RegisteredAppResponse>> RegisterAsync([Body] RegisterAppRequest request, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    [Put("./{slug}/connection")]
    Task<IApiResponse<RegisteredAppResponse>> ChangeConnectionAsync(string slug, [Body] ChangeConnectionRequest request, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    [Put("./{slug}/name")]
    Task<IApiResponse<RegisteredAppResponse>> RenameAsync(string slug, [Body] RenameAppRequest request, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    /// <summary>
    /// Archive and restore share one path: POST archives the slug and DELETE on that same path
    /// undoes it, and both return the app record.
    /// </summary>
    [Post("./{slug}/archive")]
    Task<IApiResponse<RegisteredAppResponse>> ArchiveAsync(string slug, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    [Delete("./{slug}/archive")]
    Task<IApiResponse<RegisteredAppResponse>> RestoreAsync(string slug, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);

    [Get("./{slug}/readiness")]
    Task<IApiResponse<AppReadinessResponse>> ReadinessAsync(string slug, [Header("X-Jalronor-App")] string app, CancellationToken cancellationToken = default);
}
