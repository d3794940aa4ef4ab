namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// What the probe said about one candidate value for one setting.
/// </summary>
public sealed record SettingProbeResult
{
    /// <summary>
    /// What the probe answered.
    /// </summary>
    public required SettingProbeVerdict Verdict { get; init; }

    /// <summary>
    /// What was said with the answer, in full.
    /// </summary>
    /// <remarks>
    /// Kept apart from the verdict. Null where the verdict needs saying nothing.
    /// </remarks>
    public string? Reason { get; init; }

    /// <summary>
    /// A probe that was accepted.
    /// </summary>
    /// <returns>The result.</returns>
    public static SettingProbeResult Accepted() => new() { Verdict = SettingProbeVerdict.Accepted };

    /// <summary>
    /// A probe that was refused.
    /// </summary>
    /// <param name="reason">What the refusal said, in full.</param>
    /// <returns>The result.</returns>
    public static SettingProbeResult Refused(string? reason = null)
        => new() { Verdict = SettingProbeVerdict.Refused, Reason = reason };

    /// <summary>
    /// A probe that could not be carried out.
    /// </summary>
    /// <param name="reason">What stood in the way.</param>
    /// <returns>The result.</returns>
    /// <remarks>The one answer besides a decision.</remarks>
    public static SettingProbeResult Unavailable(string? reason = null)
        => new() { Verdict = SettingProbeVerdict.Unavailable, Reason = reason };

    /// <inheritdoc />
    public override string ToString() => Reason is null ? Verdict.ToString() : $"{Verdict}: {Reason}";
}
