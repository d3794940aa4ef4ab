using Jalronor.Sdk.Composition.Settings;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The meanings of one property that its value cannot state by itself: that it is a secret, in
/// what form, by what choices it may be filled, and what it is left at, naught what one the
/// service gives it itself and what one while nothing is given at all. A property carrying no
/// attribute is a setting of its own in every plain way: required only where it meets
/// <see cref="System.ComponentModel.DataAnnotations.RequiredAttribute"/>, a plain one,
/// of the form its property's own type says, and asking for nothing to be filled in.
/// A class carrying one is read as a whole section with those meanings on the settings it holds.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public sealed class SettingAttribute : Attribute
{
    /// <summary>What knowing this value is enough to open, and what it still needs beside it.</summary>
    public AppSettingKind Kind { get; set; }

    /// <summary>
    /// Nullable, so an unset Format can be told apart from one set to the enum's default member.
    /// The getter reports that default either way, and DeclaredFormat lets the scanner fall back to
    /// the property's type.
    /// </summary>
    private SettingFormat? _format;

    /// <summary>
    /// The form of the value, overriding the one the property's own type gives it: the number a
    /// ranged value must be, the shape of the url, or the choice, where a value the property gives
    /// no form to must still be one.
    /// </summary>
    public SettingFormat Format
    {
        get => _format.GetValueOrDefault();
        set => _format = value;
    }

    /// <summary>The form, if any the metadata made.</summary>
    internal SettingFormat? DeclaredFormat => _format;

    /// <summary>
    /// Same scheme as Format: unset leaves the item format to the element type.
    /// </summary>
    private SettingFormat? _itemFormat;

    /// <summary>
    /// The form of one value of a list, overriding the one the element type gives it. A sequence is
    /// a single value and not one of its own, so where the property holds several values the form
    /// of any one of them is named here, never <see cref="Format"/>.
    /// </summary>
    public SettingFormat ItemFormat
    {
        get => _itemFormat.GetValueOrDefault();
        set => _itemFormat = value;
    }

    /// <summary>The item format, if any the metadata made.</summary>
    internal SettingFormat? DeclaredItemFormat => _itemFormat;

    /// <summary>What the service gives it itself, where a value that is not set for the environment in hand is one it knows. Never a secret's: those are minted or given to the service and not chosen by it.</summary>
    public string? DefaultValue { get; set; }

    /// <summary>The value the service supplies in the Development environment instead of leaving a required one empty.</summary>
    public string? DevelopmentValue { get; set; }

    /// <summary>A secret the service makes for itself when one is missing, at its own cost rather than asking the operator for it.</summary>
    public bool Generated { get; set; }

    /// <summary>The values the setting may hold, where there is a closed set of them; where none are given, an enumeration's own names are taken.</summary>
    public string[]? AllowedValues { get; set; }

    /// <summary>
    /// Nullable, so Required = false set explicitly overrides a RequiredAttribute, while leaving it
    /// unset lets that attribute decide.
    /// </summary>
    private bool? _required;

    /// <summary>
    /// Whether the service cannot proceed without it, overriding the one
    /// <see cref="System.ComponentModel.DataAnnotations.RequiredAttribute"/> on the property gives it,
    /// or its absence.
    /// </summary>
    public bool Required
    {
        get => _required.GetValueOrDefault();
        set => _required = value;
    }

    /// <summary>The requirement, if any the metadata made.</summary>
    internal bool? DeclaredRequired => _required;

    /// <summary>
    /// Whether the property, or the options type as a whole section, is kept out of the settings
    /// altogether and recorded as excluded instead of declared.
    /// </summary>
    public bool Excluded { get; set; }
}
