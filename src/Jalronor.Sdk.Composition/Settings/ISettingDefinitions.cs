using Jalronor.Sdk.Composition.Options;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// An app's own statement of its configuration, in code next to the options that read it: one
/// definition per setting, and whether the binary it describes keeps a setting out of its
/// documentation altogether.
/// </summary>
public interface ISettingDefinitions
{
    /// <summary>Every setting the service declares itself, as it was placed in order.</summary>
    IReadOnlyList<SettingDefinition> All { get; }

    /// <summary>Every section and setting the service names only to exclude from its own documentation.</summary>
    IReadOnlyList<string> Excluded => [];

    /// <summary>The definition declared under the given key.</summary>
    SettingDefinition? Find(string key);

    /// <summary>
    /// Whether the key is excluded, either by name or because it lies beneath an excluded section,
    /// compared without regard to case.
    /// </summary>
    bool IsExcluded(string key)
    {
        // A blank key is rejected rather than reported as not excluded.
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        // The ":" suffix keeps "Quote" from excluding "QuoteService:Url" while still excluding
        // "Quote:Url".
        return Excluded.Any(path => string.Equals(key, path, StringComparison.OrdinalIgnoreCase)
                                    || key.StartsWith(path + ":", StringComparison.OrdinalIgnoreCase));
    }
}

/// <summary>
/// Reads a required configuration value, failing where it is missing or blank.
/// </summary>
public static class RequiredSetting
{
    public static string Of(string? value, string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        // A whitespace-only value counts as missing, the same as null or empty.
        return string.IsNullOrWhiteSpace(value) ? throw new SettingNotFilledException(key) : value;
    }
}
