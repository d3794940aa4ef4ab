namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>  What should be done with the update offered by the feed.  </summary>
public enum DesktopUpdateMode
{
  /// <summary>  The host updates itself.  </summary>
  ApplyInPlace,

  /// <summary>  The update is not applied by the host; only the browser is brought to the download page.  </summary>
  Download,
}
