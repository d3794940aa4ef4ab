using Jalronor.Sdk.Desktop.DependencyInjection;

namespace Jalronor.Sdk.Desktop;

/// <summary>  The kind of host the app runs in, as it was registered.  </summary>
public enum DesktopHostKind
{
  /// <summary>  The machine's own system.  </summary>
  Machine,

  /// <summary>  A preview host, with stand-ins for the machine's folders, secrets and file dialogs.  </summary>
  Preview,

  /// <summary>  A browser.  </summary>
  Browser,
}
