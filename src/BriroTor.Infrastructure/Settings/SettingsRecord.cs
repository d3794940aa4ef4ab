using System.Text.Json;
using System.Text.Json.Serialization;

namespace BriroTor.Infrastructure.Settings;

/// <summary>
/// Desktop settings: theme, density, culture and update channel. Every field is optional.
/// </summary>
internal sealed record SettingsRecord
{
    /// <summary>
    /// Each property may be null, meaning no preference was saved for it.
    /// </summary>
    public string? Theme { get; init; }

    public string? Density { get; init; }

    public string? Culture { get; init; }

    public string? UpdateChannel { get; init; }
}
