/*
 * Immutable settings snapshot; theme and culture are required, density and update channel take
 * defaults.
 */
namespace BriroTor.Contracts.Settings;

public sealed record SettingsView
{
    public required ThemePreference Theme { get; init; }
    public DensityPreference Density { get; init; }
    public required string Culture { get; init; }
    public UpdateChannelPreference UpdateChannel { get; init; }
}
