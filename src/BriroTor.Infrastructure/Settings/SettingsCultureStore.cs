using Jalronor.Sdk.Localization.Cultures;
using BriroTor.Application.Settings;
using BriroTor.Domain.Settings;

namespace BriroTor.Infrastructure.Settings;

/// <summary>
/// The culture of Garvotec in the settings file — the <see cref="ICultureStore"/> the localization
/// reads and writes. Writing keeps the theme, the density and the update channel of the settings as they are.
/// </summary>
public sealed class SettingsCultureStore : ICultureStore
{
    private readonly IAppSettingsRepository _settings;

    public SettingsCultureStore(IAppSettingsRepository settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
    }

    /// <summary>
    /// May be null when the stored settings hold no culture.
    /// </summary>
    public async ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default) =>
        (await _settings.GetAsync(cancellationToken).ConfigureAwait(false)).Culture;

    public async ValueTask WriteAsync(string cultureName, CancellationToken cancellationToken = default)
    {
        // The current settings are read first so that the theme, the density and the update channel
        // are carried into the save.
        var current = await _settings.GetAsync(cancellationToken).ConfigureAwait(false);
        await _settings.SaveAsync(
            AppSettings.Of(current.Theme, current.Density, cultureName, current.UpdateChannel),
            cancellationToken).ConfigureAwait(false);
    }
}
