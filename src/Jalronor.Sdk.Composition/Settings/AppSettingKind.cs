namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// What knowing the value of a setting is enough to open.
/// </summary>
public enum AppSettingKind
{
    /// <summary>Nothing: the value may be read and shown.</summary>
    Plain,

    /// <summary>Something only the service may reach: the value is never shown and never carries a default.</summary>
    Secret,
}
