/*
 * Converts stored application settings to the settings view and back. View maps each stored enum
 * onto its preference and falls back to a default for values it does not list. Settings checks
 * each preference in turn, throws ArgumentOutOfRangeException naming the view for any undefined
 * value, and only then calls AppSettings.Of. The two methods share no state and can be called in
 * any order.
 */
using BriroTor.Contracts.Settings;
using BriroTor.Domain.Settings;

namespace BriroTor.Application.Settings;

internal static class SettingsTranslation
{
    /// <summary>
    /// Reading is lenient: an unlisted theme shows as System, any density but Compact as
    /// Comfortable, and any channel but Beta as Stable.
    /// </summary>
    public static SettingsView View(AppSettings settings) => new()
    {
        Theme = settings.Theme switch
        {
            AppTheme.System => ThemePreference.System,
            AppTheme.Light => ThemePreference.Light,
            AppTheme.Dark => ThemePreference.Dark,
            AppTheme.LightWithLightHeader => ThemePreference.LightWithLightHeader,
            _ => ThemePreference.System
        },
        Density = settings.Density == AppDensity.Compact ? DensityPreference.Compact : DensityPreference.Comfortable,
        Culture = settings.Culture,
        UpdateChannel = settings.UpdateChannel == AppUpdateChannel.Beta
            ? UpdateChannelPreference.Beta
            : UpdateChannelPreference.Stable
    };

    /// <summary>
    /// Writing is strict: a preference outside the defined values throws
    /// ArgumentOutOfRangeException rather than falling back. Culture passes through unchanged.
    /// </summary>
    public static AppSettings Settings(SettingsView view)
    {
        // The arms match distinct constants, so their order does not change the result.
        var theme = view.Theme switch
        {
            ThemePreference.LightWithLightHeader => AppTheme.LightWithLightHeader,
            ThemePreference.System => AppTheme.System,
            ThemePreference.Light => AppTheme.Light,
            ThemePreference.Dark => AppTheme.Dark,
            _ => throw new ArgumentOutOfRangeException(nameof(view), view.Theme, "The theme is none of the themes of Garvotec.")
        };
        // View yields only listed constants, so these switches never throw on a view that View
        // produced.
        var density = view.Density switch
        {
            DensityPreference.Comfortable => AppDensity.Comfortable,
            DensityPreference.Compact => AppDensity.Compact,
            _ => throw new ArgumentOutOfRangeException(nameof(view), view.Density, "The density is none of the densities of Garvotec.")
        };
        var culture = view.Culture;
        // A channel cast from an undefined number throws here, although View reads the same
        // undefined stored value as Stable.
        var channel = view.UpdateChannel switch
        {
            UpdateChannelPreference.Stable => AppUpdateChannel.Stable,
            UpdateChannelPreference.Beta => AppUpdateChannel.Beta,
            _ => throw new ArgumentOutOfRangeException(nameof(view), view.UpdateChannel,
                "The channel is none of the channels of the updates of Garvotec.")
        };
        // Every switch above has run by this point, so a bad value in any of them throws before
        // AppSettings.Of is called.
        return AppSettings.Of(theme, density, culture, channel);
    }
}
