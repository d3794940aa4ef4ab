namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The keys a setting's words are read by out of the <c>.resx</c> of the package that declares it.
/// </summary>
/// <remarks>
/// A setting's key becomes a resource key by its sections joined with an underscore, followed by what the words are
/// for: <c>ApiClient:BaseAddress</c> is worded by <c>ApiClient_BaseAddress_DisplayName</c> and
/// <c>ApiClient_BaseAddress_Description</c>.
/// </remarks>
public static class SettingText
{
    /// <summary>The end of the key of a setting's display name.</summary>
    public const string DisplayNameSuffix = "_DisplayName";

    /// <summary>The end of the key of a setting's description.</summary>
    public const string DescriptionSuffix = "_Description";

    /// <summary>
    /// The resource key of the name a setting is displayed under.
    /// </summary>
    /// <param name="key">The setting's key.</param>
    public static string DisplayNameOf(string key) => ResourceKeyOf(key) + DisplayNameSuffix;

    /// <summary>
    /// The resource key of what a setting is for.
    /// </summary>
    /// <param name="key">The setting's key.</param>
    public static string DescriptionOf(string key) => ResourceKeyOf(key) + DescriptionSuffix;

    /// <summary>
    /// Whether a text is a resource key of a setting's words, and not the words written out.
    /// </summary>
    /// <param name="text">The text.</param>
    public static bool IsAKey(string? text)
        => !string.IsNullOrWhiteSpace(text)
           && (text.EndsWith(DisplayNameSuffix, StringComparison.Ordinal) || text.EndsWith(DescriptionSuffix, StringComparison.Ordinal))
           && text.All(character => char.IsLetterOrDigit(character) || character is '_' or '.');

    private static string ResourceKeyOf(string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        // A resource key holds no ':', the separator of a configuration path.
        return key.Replace(':', '_');
    }
}
