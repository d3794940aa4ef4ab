/*
 * Theme, density and update channel choices; System, Comfortable and Stable are the zero values.
 */
namespace BriroTor.Domain.Settings;

public enum AppTheme
{
    System,
    Light,
    Dark,
    LightWithLightHeader
}

public enum AppDensity
{
    Comfortable,
    Compact
}

public enum AppUpdateChannel
{
    Stable,
    Beta
}
