namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// Says that a setting asks that one of the words a person reads be written out in the declaration of it, and is refused
/// for that.
/// </summary>
/// <remarks>
/// <para>
/// The console is a place a person reads, and the words of it are read out of the <c>.resx</c> of the package that
/// declares the setting, indexed by their key. A label written out where it is declared would serve one language
/// whatever the locale of the person reading, and obtaining a second one would mean editing the declaration.
/// </para>
/// <para>
/// A programming fault: the mistake is in code someone typed, and the same declaration refuses on every machine that
/// ever runs it.
/// </para>
/// </remarks>
public sealed class SettingTextException : SettingDefinitionException
{
    /// <summary>
    /// The constructor is private, so only OfTextWrittenOut creates one. Since it derives from
    /// SettingDefinitionException, code that catches faulty declarations catches this too.
    /// </summary>
    private SettingTextException(string message) : base(message) { }

    /// <summary>
    /// A value written out where the words of the resource belong.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="field">The field the value was written in, as the word the source of it speaks.</param>
    /// <param name="written">The value written out.</param>
    public static SettingTextException OfTextWrittenOut(string key, string field, string written)
        => new(
            $"The setting '{key}' names its {field} as '{written}', which is text and not a key of a resource. " +
            "Every word a person reads comes out of the '.resx' of the package that declares the setting, so that the " +
            "console reads it in the language of whoever opened it.");
}
