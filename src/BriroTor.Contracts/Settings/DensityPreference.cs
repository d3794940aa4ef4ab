namespace BriroTor.Contracts.Settings;

/// <summary>
/// Comfortable is zero and therefore the default density.
/// </summary>
public enum DensityPreference
{
    Comfortable = 0,
    Compact = 1,
}
