using System.Threading.Tasks;
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.AppCatalog.Contracts;

namespace Jalronor.Sdk.ApiClient.Settings;

/// <summary>
/// The calls this library makes to an application's own settings: reading its schema
/// and its values, setting and resetting one, and probing one without saving it.
/// </summary>
public interface ISettingsClient
{
    /// <summary>
    /// Answers with the application's declared settings and their annotations, without
    /// reading their values — for building an editor from.
    /// </summary>
    Task<ApiResult<SettingsResponse>> SchemaAsync(string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="SchemaAsync(string?, CancellationToken)" />
    Task<ApiResult<SettingsResponse>> SchemaAsync(CancellationToken cancellationToken) =>
        SchemaAsync(app: null, cancellationToken);

    /// <summary>
    /// Reads the application's settings — annotations and values alike.
    /// </summary>
    Task<ApiResult<SettingsResponse>> StateAsync(string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="StateAsync(string?, CancellationToken)" />
    Task<ApiResult<SettingsResponse>> StateAsync(CancellationToken cancellationToken) =>
        StateAsync(app: null, cancellationToken);

    /// <summary>
    /// Reads the resolution of every declared setting across all its sources. Resolution
    /// only: nothing is changed.
    /// </summary>
    Task<ApiResult<SettingDiagnosticsResponse>> DiagnosticsAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Sets a user value for a declared setting.
    /// </summary>
    Task<ApiResult> SetAsync(string key, SetSettingRequest request, string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="SetAsync(string, SetSettingRequest, string?, CancellationToken)" />
    Task<ApiResult> SetAsync(string key, SetSettingRequest request, CancellationToken cancellationToken) =>
        SetAsync(key, request, app: null, cancellationToken);

    /// <summary>
    /// Removes any user value for the setting, so the next lower-precedence source's value
    /// applies.
    /// </summary>
    Task<ApiResult> ResetAsync(string key, string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="ResetAsync(string, string?, CancellationToken)" />
    Task<ApiResult> ResetAsync(string key, CancellationToken cancellationToken)
        => ResetAsync(key, app: null, cancellationToken);

    /// <summary>
    /// Resolves the given raw value — not the stored value, not applied — against the
    /// setting's declared type and annotations, and reports the outcome.
    /// </summary>
    Task<ApiResult<SettingProbeResponse>> ProbeAsync(
        string key, ProbeSettingRequest request, string? app, CancellationToken cancellationToken);

    /// <inheritdoc cref="ProbeAsync(string, ProbeSettingRequest, string?, CancellationToken)" />
    Task<ApiResult<SettingProbeResponse>> ProbeAsync(
        string key, ProbeSettingRequest request, CancellationToken cancellationToken)
        => ProbeAsync(key, request, app: null, cancellationToken);
}
