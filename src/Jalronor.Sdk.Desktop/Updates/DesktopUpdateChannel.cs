using System.ComponentModel;

namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>  The channel the host takes its updates from.  </summary>
[TypeConverter(typeof(DesktopUpdateChannelConverter))]
public enum DesktopUpdateChannel
{
  /// <summary>  The version of the app that is ready for daily use by the person.  </summary>
  Stable,
  
  /// <summary>  The version of the app that brings changes before they are stable.  </summary>
  Beta,
}
