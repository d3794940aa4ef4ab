namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>  Source for host channel data.  </summary>
public interface IDesktopUpdateChannelSource
{
  /// <summary>  Reads the channel the person chose for the app.  </summary>
  ValueTask<DesktopUpdateChannel> ReadAsync(CancellationToken cancellationToken);
}
