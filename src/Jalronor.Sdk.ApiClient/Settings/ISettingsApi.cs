/*
 * Declares a Refit client for settings: reading the schema and current values, resetting or
 * probing one key, and fetching diagnostics. Here the app header is an optional string.
 */
using Jalronor.Sdk.AppCatalog.Contracts;
using Refit;
namespace Jalronor.Sdk.ApiClient.Settings;
public interface ISettingsApi
{
    /// <summary>
    /// The key fills the route segment and picks the value to reset.
    /// </summary>
    [Delete("./values/{key}")]
    Task<IApiResponse> ResetAsync(string key, [Header("X-Jalronor-App")] string? app, CancellationToken cancellationToken);
    [Get("./schema")]
    Task<IApiResponse<SettingsResponse>> SchemaAsync([Header("X-Jalronor-App")] string? app, CancellationToken cancellationToken);
    [Get("./values")]
    Task<IApiResponse<SettingsResponse>> StateAsync([Header("X-Jalronor-App")] string? app, CancellationToken cancellationToken);
    /// <summary>
    /// Diagnostics is the only call that sends no app header.
    /// </summary>
    [Get("./diagnostics")]
    Task<IApiResponse<SettingDiagnosticsResponse>> DiagnosticsAsync(CancellationToken cancellationToken);
    [Post("./probes/{key}")]
    Task<IApiResponse<SettingProbeResponse>> ProbeAsync(string key, [Body(BodySerializationMethod.Default)] ProbeSettingRequest request, [Header("X-Jalronor-App")] string? app, CancellationToken cancellationToken);
}
