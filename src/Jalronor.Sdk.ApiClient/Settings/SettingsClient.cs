/*
 * Turns settings API calls into ApiResult values and keeps each app's schema in KeptSchemas after
 * its first successful fetch, so later schema requests for that app are answered without a call.
 * Setting or resetting a key drops that app's kept schema whatever the outcome. State, diagnostics
 * and probe calls pass straight through and leave the kept schemas alone.
 */
namespace Jalronor.Sdk.ApiClient.Settings;

using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The settings client: it answers an app's settings schema from the kept schemas when one is held, and forgets that kept schema whenever a setting of the app is set or reset.</summary>
internal sealed class SettingsClient : ISettingsClient
{
    private readonly ISettingsApi _api;

    private readonly KeptSchemas _kept;

    public SettingsClient(ISettingsApi api, KeptSchemas kept)
    {
        ArgumentNullException.ThrowIfNull(api);
        ArgumentNullException.ThrowIfNull(kept);

        this._api = api;
        this._kept = kept;
    }

    public async Task<ApiResult<SettingsResponse>> SchemaAsync(string app, CancellationToken cancellationToken)
    {
        // A held schema is returned as a success with no call to the service.
        var kept = this._kept.Read(app);
        if (kept is not null)
        {
            return ApiResult<SettingsResponse>.Success(kept);
        }

        // Only a success with a non-null body is kept. Failures are returned unkept, so the next
        // request asks the service again.
        var result = await this._api.SchemaAsync(app, cancellationToken).AsResultAsync().ConfigureAwait(false);
        if (result is { IsSuccess: true, Value: { } schema })
        {
            this._kept.Keep(app, schema);
        }

        return result;
    }

    public async Task<ApiResult<SettingsResponse>> StateAsync(string app, CancellationToken cancellationToken)
    {
        return await this._api.StateAsync(app, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }

    public async Task<ApiResult<SettingDiagnosticsResponse>> DiagnosticsAsync(CancellationToken cancellationToken)
    {
        return await this._api.DiagnosticsAsync(cancellationToken).AsResultAsync().ConfigureAwait(false);
    }

    public async Task<ApiResult> SetAsync(string key, SetSettingRequest request, string app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentNullException.ThrowIfNull(request);

        // Argument checks run before the try, so an invalid key or request throws without
        // forgetting anything. After that, the finally forgets the app's schema whether the call
        // succeeds, fails, throws or is cancelled.
        try
        {
            return await this._api.SetAsync(key, request, app, cancellationToken).AsResultAsync().ConfigureAwait(false);
        }
        finally
        {
            this._kept.Forget(app);
        }
    }

    public async Task<ApiResult> ResetAsync(string key, string app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        try
        {
            // Same rule as setting: the app's kept schema is forgotten whatever the reset's
            // outcome.
            return await this._api.ResetAsync(key, app, cancellationToken).AsResultAsync().ConfigureAwait(false);
        }
        finally
        {
            this._kept.Forget(app);
        }
    }

    public async Task<ApiResult<SettingProbeResponse>> ProbeAsync(string key, ProbeSettingRequest request, string app, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentNullException.ThrowIfNull(request);

        // Unlike set and reset, a probe leaves the kept schema in place.
        return await this._api.ProbeAsync(key, request, app, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }
}
