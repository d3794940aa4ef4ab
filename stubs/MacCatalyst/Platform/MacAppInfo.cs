// Stands in for MAUI Essentials' AppInfo on Mac Catalyst: the bundle's name and version, here the entry assembly's.
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacAppInfo : IAppInfo
{
    private readonly AssemblyName _entry = (Assembly.GetEntryAssembly() ?? typeof(MacAppInfo).Assembly).GetName();

    public string PackageName => _entry.Name!;

    public string Name => _entry.Name!;

    public Version Version => _entry.Version ?? new Version(0, 0);

    public string VersionString => Version.ToString();

    public string BuildString => Math.Max(Version.Build, 0).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// This is always Unspecified here, where MAUI reports the system's light or dark appearance.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Unspecified;

    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

    public LayoutDirection RequestedLayoutDirection =>
        CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? LayoutDirection.RightToLeft : LayoutDirection.LeftToRight;

    public void ShowSettingsUI() => throw new NotSupportedException("This machine has no settings screen for the app.");
}
