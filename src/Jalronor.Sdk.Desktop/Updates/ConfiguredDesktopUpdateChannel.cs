using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>
/// The channel of updates the desktop follows, as <see cref="DesktopUpdatesOptions"/> records it.
/// </summary>
/// <remarks>It reads the options once, when it is created; an application that settles the channel another way may implement <see cref="IDesktopUpdateChannelSource"/> itself.</remarks>
public sealed class ConfiguredDesktopUpdateChannel : IDesktopUpdateChannelSource
{
    private readonly DesktopUpdatesOptions _options;

    public ConfiguredDesktopUpdateChannel(IOptions<DesktopUpdatesOptions> options)
    {
        ArgumentNullException.ThrowIfNull(options);

        // Read once; a later change to the configuration is not seen by this instance.
        _options = options.Value;
    }

    public ValueTask<DesktopUpdateChannel> ReadAsync(CancellationToken cancellationToken)
    {
        // The value is at hand, but a cancelled token still throws, as it would from a source that
        // waits.
        cancellationToken.ThrowIfCancellationRequested();

        return ValueTask.FromResult(_options.Channel);
    }
}
