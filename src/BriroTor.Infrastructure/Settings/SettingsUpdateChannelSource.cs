using Jalronor.Sdk.Desktop.Updates;
using BriroTor.Application.Settings;
using BriroTor.Contracts.Settings;

namespace BriroTor.Infrastructure.Settings;

/// <summary>
/// The update channel read from the settings of Garvotec. Maps from
/// <see cref="UpdateChannelPreference"/> (Contracts) to <see cref="DesktopUpdateChannel"/> (the SDK).
/// </summary>
public sealed class SettingsUpdateChannelSource : IDesktopUpdateChannelSource
{
    private readonly AppSettingsState _settings;

    public SettingsUpdateChannelSource(AppSettingsState settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
    }

    /// <summary>
    /// Reads the state held in memory, not the file, so it completes without waiting on the
    /// settings file's turn.
    /// </summary>
    public ValueTask<DesktopUpdateChannel> ReadAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Any preference but Beta is the stable channel.
        return ValueTask.FromResult(
            _settings.Current.UpdateChannel == UpdateChannelPreference.Beta
                ? DesktopUpdateChannel.Beta
                : DesktopUpdateChannel.Stable);
    }
}
