namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// What a probe answered about a candidate value for a setting.
/// </summary>
public enum SettingProbeVerdict
{
    /// <summary>The value works.</summary>
    Accepted,

    /// <summary>The value does not work.</summary>
    Refused,

    /// <summary>The probe could not be carried out, so nothing is said of the value.</summary>
    Unavailable,
}
