using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.AppCatalog.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Settings;

/// <summary>
/// The settings surface, declared as the AppCatalog's own assembly
/// carries it: routes relative to the `settings` route prefix on the
/// catalog's base address. The calling app travels as the
/// `X-Jalronor-App` header, because the route does not name it.
/// </summary>
internal interface ISettingsApi
{
    /// <summary>The settings the app declares.</summary>
    [Get("./schema")]
    Task<IApiResponse<SettingsResponse>> SchemaAsync(
        [Header("X-Jalronor-App")] string app,
        CancellationToken cancellationToken = default);

    /// <summary>The app's settings after precedence folds, with each key's status.</summary>
    [Get("./values")]
    Task<IApiResponse<SettingsResponse>> StateAsync(
        [Header("X-Jalronor-App")] string app,
        CancellationToken cancellationToken = default);

    /// <summary>What is mistaken about the setting storage. App-wide: the call carries no app header.</summary>
    [Get("./diagnostics")]
    Task<IApiResponse<SettingDiagnosticsResponse>> DiagnosticsAsync(
        CancellationToken cancellationToken = default);

    /// <summary>Store a value at a key, overriding what it folds to.</summary>
    [Put("./values/{key}")]
    Task<IApiResponse> SetAsync(
        string key,
        [Body] SetSettingRequest request,
        [Header("X-Jalronor-App")] string app,
        CancellationToken cancellationToken = default);

    /// <summary>Drop the caller's own value at a key, letting the fold fall to what the ranks below say.</summary>
    [Delete("./values/{key}")]
    Task<IApiResponse> ResetAsync(
        string key,
        [Header("X-Jalronor-App")] string app,
        CancellationToken cancellationToken = default);

    /// <summary>Run the probe the catalog declares under a key.</summary>
    [Post("./probes/{key}")]
    Task<IApiResponse<SettingProbeResponse>> ProbeAsync(
        string key,
        [Body] ProbeSettingRequest request,
        [Header("X-Jalronor-App")] string app,
        CancellationToken cancellationToken = default);
}
