namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The form the value of a setting is written in.
/// </summary>
public enum SettingFormat
{
    /// <summary>Any text.</summary>
    Text,

    /// <summary>A number, whole or with a fraction.</summary>
    Number,

    /// <summary><c>true</c> or <c>false</c>.</summary>
    Boolean,

    /// <summary>A span of time, such as <c>00:00:30</c>.</summary>
    Duration,

    /// <summary>An absolute address of a web resource.</summary>
    Url,

    /// <summary>Any URI, absolute or relative.</summary>
    Uri,

    /// <summary>One of the setting's allowed values.</summary>
    Choice,

    /// <summary>Several values, one per line, each of the setting's item format.</summary>
    List,
}
