using System.ComponentModel;
using System.Globalization;

namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>
/// Converts text to a <see cref="DesktopUpdateChannel"/>, ignoring case and surrounding spaces.
/// </summary>
/// <remarks>
/// Text that names no channel converts to <see cref="Unknown"/>, which is no member of the channels, so the
/// options' validation reports it.
/// </remarks>
internal sealed class DesktopUpdateChannelConverter : EnumConverter
{
    /// <summary>
    /// Outside the named members, so the validator's Enum.IsDefined check fails for it and lists
    /// the channels.
    /// </summary>
    public const DesktopUpdateChannel Unknown = (DesktopUpdateChannel)(-1);

    public DesktopUpdateChannelConverter() : base(typeof(DesktopUpdateChannel)) { }

    /// <summary>
    /// Only text is parsed here; other values keep the base converter's handling.
    /// </summary>
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        => value is string text ? Parse(text) : base.ConvertFrom(context, culture, value);

    public static DesktopUpdateChannel Parse(string? text)
    {
        var name = text?.Trim();
        // Only names are compared, so numeric text such as "1" converts to Unknown. Null text
        // matches nothing.
        var member = Enum.GetNames<DesktopUpdateChannel>().FirstOrDefault(member =>
            string.Equals(member, name, StringComparison.OrdinalIgnoreCase));
        // The name comes from GetNames, so this parse cannot fail.
        return member is null ? Unknown : Enum.Parse<DesktopUpdateChannel>(member);
    }
}
