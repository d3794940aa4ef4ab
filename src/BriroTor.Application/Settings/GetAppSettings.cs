/*
 * Serves the settings query by loading the stored settings from the repository, translating them
 * into a view, and recording that view in the shared AppSettingsState before returning it, so
 * later readers of Current see what was last loaded.
 */
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

using BriroTor.Contracts.Settings;

namespace BriroTor.Application.Settings;

/// <summary>Reads the configured settings of the application.</summary>
public sealed record GetAppSettings : IQuery<SettingsView>;

/// <summary>The reader of the settings of the application.</summary>
internal sealed class GetAppSettingsHandler : IQueryHandler<GetAppSettings, SettingsView>
{
    private readonly IAppSettingsRepository _settings;
    private readonly AppSettingsState _state;

    public GetAppSettingsHandler(IAppSettingsRepository settings, AppSettingsState state)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(state);

        _settings = settings;
        _state = state;
    }

    public async Task<SettingsView> HandleAsync(GetAppSettings query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        var settings = SettingsTranslation.View(await _settings.GetAsync(cancellationToken).ConfigureAwait(false));
        // Read sets Current without raising Changed, so loading settings never notifies
        // subscribers; only a save does.
        _state.Read(settings);

        return settings;
    }
}
