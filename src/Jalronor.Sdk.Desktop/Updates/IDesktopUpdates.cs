namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>  Asks a feed whether the host should be updated, downloads the update, and applies it.  </summary>
public interface IDesktopUpdates
{
  /// <summary>  The new version the feed offers the host; absent, when there is none.  </summary>
  Task<DesktopUpdate?> CheckAsync(CancellationToken cancellationToken);

  /// <summary>  Downloads the update and starts applying it.  </summary>
  /// <param name="update">What to start applying, a new version returned by a feed.</param>
  /// <param name="progress">
  ///   Where the host reports its percentage as the data of the update is downloaded.
  /// </param>
  Task ApplyAsync(
    DesktopUpdate update,
    IProgress<int>? progress,
    CancellationToken cancellationToken);
}
