namespace BriroTor.Contracts.Entitlements;

/// <summary>
/// Workbench is zero, so a default GarvotecFeature always means Workbench.
/// </summary>
public enum GarvotecFeature
{
    Workbench = 0,
}
