namespace BriroTor.Contracts.Settings;

/// <summary>
/// User-selectable colour theme.
/// </summary>
public enum ThemePreference
{
    /// <summary>Follow the operating system's theme.</summary>
    System = 0,
    /// <summary>Always light.</summary>
    Light = 1,
    /// <summary>Always dark.</summary>
    Dark = 2,
    /// <summary>
    /// Light body with a light header band.
    /// </summary>
    LightWithLightHeader = 3,
}

/// <summary>
/// Which candidate releases an automatic update check considers.
/// </summary>
public enum UpdateChannelPreference
{
    /// <summary>Stable releases only.</summary>
    Stable = 0,
    /// <summary>
    /// Pre-release builds as well as stable releases.
    /// </summary>
    Beta = 1,
}
