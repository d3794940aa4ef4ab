namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The provider choice a setting belongs to: the key whose value names the chosen provider, the
/// provider that reads the setting, and whether that provider is the one taken when none is named.
/// </summary>
public sealed record ProviderCandidacy
{
    /// <summary>The configuration key whose value names the chosen provider.</summary>
    public required string ChoiceKey { get; init; }

    /// <summary>The provider that reads the setting.</summary>
    public required string Provider { get; init; }

    /// <summary>Whether the provider is the one taken when no provider is named.</summary>
    public required bool IsFirst { get; init; }

    /// <summary>
    /// Whether a setting that carries this choice is one anyone needs once the chosen provider is
    /// read: left to the built-in it is one or the other, and this bit says which.
    /// </summary>
    public bool IsChosenBy(string choice) => string.IsNullOrWhiteSpace(choice)
        ? IsFirst
        : string.Equals(choice, Provider, StringComparison.Ordinal);
};
