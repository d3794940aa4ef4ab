using System;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// Says that the declarations compiled into one software release describe a setting whose declaration cannot hold.
/// </summary>
/// <remarks>
/// <para>
/// The declarations behind a setting are attributes, so every reason the declaration cannot hold is known while the
/// release is built. The typical case is a choice that allows nothing, a list that says nothing of its items, a default
/// and a value of development at once, or a sealed setting that carries a default.
/// </para>
/// <para>
/// A programming fault: the declaration is in the code, and nothing a person does afterwards changes it.
/// </para>
/// </remarks>
public class SettingDefinitionException : InvalidOperationException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SettingDefinitionException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public SettingDefinitionException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingDefinitionException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public SettingDefinitionException(string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Describes a key declared as a choice that allows no value at all.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfAChoiceThatAllowsNothing(string key)
        => new(
            $"The setting '{key}' is declared as a choice and allows no value, so there is nothing for a console to " +
            "offer and nothing a written value could ever be. Name the values it may take, or declare it by the form " +
            "its value actually has.");

    /// <summary>
    /// Describes a key declared as a list that names no shape for its items.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfAListThatSaysNothingOfItsItems(string key)
        => new(
            $"The setting '{key}' is declared as a list and says nothing about the shape of its items, so a screen " +
            "would draw a box per item that anything typed fits and nothing on the way up would hold a written item to " +
            "anything. Name the shape of an item, as '[Setting(Format = SettingFormat.List, ItemFormat = " +
            $"{nameof(SettingFormat)}.{nameof(SettingFormat.Url)})]' does, and name one that is not a list itself: a " +
            "list of lists is read out of no line of any value.");

    /// <summary>
    /// Describes a key declared as anything but a list that names the shape of an item all the same.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="format">The format written.</param>
    public static SettingDefinitionException OfTheShapeOfAnItemOnWhatIsNoList(string key, SettingFormat format)
        => new(
            $"The setting '{key}' is declared as '{format}' and names the shape of an item all the same. A value " +
            $"that is one value has no items, so the two together say two things at once: declare it as " +
            $"'{nameof(SettingFormat)}.{nameof(SettingFormat.List)}', or drop the shape of the item.");

    /// <summary>
    /// Describes a declared property whose type holds none of the single keys of what is declared.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="type">
    /// The type of the property behind the key, which is not something a single value holds.
    /// </param>
    public static SettingDefinitionException OfAPropertyThatIsNoSingleKey(string key, Type type)
        => new(
            $"The property behind '{key}' is of the type '{type}', which no value of a setting holds: a map, and a " +
            "list of anything but a single value, are read out of many keys per item, and nothing declared here draws " +
            "a field for them. Say so on the property itself, with [Setting(Excluded = true)], or declare the keys it " +
            "stands for by hand.");

    /// <summary>
    /// Describes a declared section whose type holds itself, so that the keys it holds are no finite set.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="type">The type of the section, which holds itself.</param>
    public static SettingDefinitionException OfASectionThatHoldsItself(string key, Type type)
        => new(
            $"The section '{key}' is of the type '{type}', which holds itself, so there is no end to the keys it " +
            "would declare. Say so on the property itself, with [Setting(Excluded = true)].");

    /// <summary>
    /// Describes a setting that carries a default and a value of development at once.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfASettingCarryingADefaultAndAValueOfDevelopment(string key)
        => new(
            $"The setting '{key}' carries a default value and a value of development at once. A setting that already " +
            "says what it is worth when nobody wrote a value is no setting without a value, so seeding the control " +
            "plane of a machine of development with one would write there what the declaration hands out for free: " +
            "keep the default, or drop it and say what development is worth instead.");

    /// <summary>
    /// Describes a sealed setting that names a default.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfASealedSettingCarryingADefault(string key)
        => new(
            $"The setting '{key}' is declared as sealed and carries a default value. A default is written into the " +
            "package and read by everybody who has the package, so a sealed setting has none: leave it without a value " +
            "until the control plane holds one.");

    /// <summary>
    /// Describes a drawn setting that is not sealed, and therefore a value kept in the clear.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfADrawnSettingThatIsNotSealed(string key)
        => new(
            $"The setting '{key}' says the release draws its value and is not sealed. Only a secret nobody has to type " +
            "is drawn, and a value kept in the clear is no secret: declare it sealed, or drop Generated and let " +
            "somebody write it in the console.");

    /// <summary>
    /// Describes a setting the release draws while carrying a default value.
    /// </summary>
    /// <param name="key">The key.</param>
    public static SettingDefinitionException OfADrawnSettingCarryingADefault(string key)
        => new(
            $"The setting '{key}' says the release draws its value and carries a default value. A setting with a " +
            "default already says what it is worth when nobody wrote one, so there is nothing left to draw: keep one " +
            "of the two.");
}
