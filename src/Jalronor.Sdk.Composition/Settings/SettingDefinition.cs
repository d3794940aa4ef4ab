using Jalronor.Sdk.Composition.Options;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// Equality is written by hand because AllowedValues is a list: record equality would compare it by
/// reference. Candidacy takes no part in Equals or GetHashCode.
/// </summary>
public sealed record SettingDefinition
{
    /// <summary>The whole path the binding spells the value out under, such as "TransactionServer:QuoteService".</summary>
    public required string Key { get; init; }

    /// <summary>What knowing the value is enough to open.</summary>
    public required AppSettingKind Kind { get; init; }

    /// <summary>
    /// Whether the service cannot proceed without it, rather than merely being able to. A required
    /// setting counts present once nothing has to give it at all, which is what its default
    /// provides.
    /// </summary>
    public required bool Required { get; init; }

    /// <summary>The setting spelled out for a reader.</summary>
    public required string DisplayName { get; init; }

    /// <summary>What the setting is for.</summary>
    public required string Description { get; init; }

    /// <summary>Where the words belong, so that what the key is called can be moved across languages.</summary>
    public required SettingTextResource Resource { get; init; }

    /// <summary>The form of the value, set as <see cref="SettingFormat.List"/> only with <see cref="ItemFormat"/> saying what one value of the list is.</summary>
    public required SettingFormat Format { get; init; }

    /// <summary>The form one value of a list carries, where the whole holds several values, <see langword="null"/> unless <see cref="Format"/> is <see cref="SettingFormat.List"/>.</summary>
    public SettingFormat? ItemFormat { get; init; }

    /// <summary>
    /// Every value the setting may hold, where there is a closed set of them. Empty where there is
    /// nothing to state, since a documentation never lists a closed set for an open-ended value.
    /// </summary>
    public IReadOnlyList<string> AllowedValues { get; init; } = [];

    /// <summary>What the service gives it itself, where a value that is not set for the environment in hand is one it knows rather than one it cannot start without. <see langword="null"/> where there is none, since a documentation never states a made-up one.</summary>
    public string? DefaultValue { get; init; }

    /// <summary>The value the service supplies in the Development environment instead of leaving a required value empty. <see langword="null"/> where there is none.</summary>
    public string? DevelopmentValue { get; init; }

    /// <summary>
    /// Whether the service makes the value for itself rather than waiting for the operator to give
    /// one: a secret left to be generated differs from one given only in what it costs to start.
    /// </summary>
    public bool Generated { get; init; }

    /// <summary>The provider choice the setting belongs to, <see langword="null"/> where it is read whichever provider is chosen.</summary>
    public ProviderCandidacy? Candidacy { get; init; }

    /// <summary>
    /// Whether the chosen provider reads this setting at all: readily taken for so, where none is
    /// chosen and the setting belongs to the first provider, or where it belongs to no choice.
    /// </summary>
    public bool IsNeededWith(Func<string, string?> valueOf)
    {
        ArgumentNullException.ThrowIfNull(valueOf);
        // A missing choice value is read as empty, which picks the first provider. With no
        // candidacy the setting is always needed.
        return Candidacy is not { } candidacy || candidacy.IsChosenBy(valueOf(candidacy.ChoiceKey) ?? "");
    }

    /// <summary>
    /// Whether the operator still has to give this setting anything, the one test both the
    /// startup pass and the generated documentation apply so that they cannot disagree about
    /// it: required, left undefended by a default, needed by the chosen provider, and not
    /// already present in the configuration the service is reading.
    /// </summary>
    public bool IsLeftToFillWith(bool held, Func<string, string?> valueOf)
    {
        ArgumentNullException.ThrowIfNull(valueOf);
        // A default settles it before the provider is consulted. For example, a required setting
        // with a default is never left to fill, even when held is false.
        return Required && DefaultValue is null && !held && IsNeededWith(valueOf);
    }

    public bool Equals(SettingDefinition? other) =>
        other is not null
        && Key == other.Key
        && Kind == other.Kind
        && Required == other.Required
        && DisplayName == other.DisplayName
        && Description == other.Description
        && Resource == other.Resource
        && Format == other.Format
        && ItemFormat == other.ItemFormat
        && DefaultValue == other.DefaultValue
        && DevelopmentValue == other.DevelopmentValue
        && Generated == other.Generated
        && AllowedValues.SequenceEqual(other.AllowedValues, StringComparer.Ordinal);

    /// <summary>
    /// Must agree with Equals. AllowedValues is hashed element by element with the ordinal comparer
    /// that SequenceEqual uses, and Candidacy is left out as it is there.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(Key);
        hash.Add(Kind);
        hash.Add(Required);
        hash.Add(DisplayName);
        hash.Add(Description);
        hash.Add(Resource);
        hash.Add(Format);
        hash.Add(ItemFormat);
        hash.Add(DefaultValue);
        hash.Add(DevelopmentValue);
        hash.Add(Generated);
        foreach (var allowed in AllowedValues)
            hash.Add(allowed, StringComparer.Ordinal);
        return hash.ToHashCode();
    }

    /// <summary>
    /// Only the key, so messages and logs that format a definition show the path alone.
    /// </summary>
    public override string ToString() => Key;
}
