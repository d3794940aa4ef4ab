namespace BriroTor.Contracts.Sessions;

/// <summary>
/// Implicit numbering; Vertical is zero and is the default orientation.
/// </summary>
public enum SplitOrientation
{
    Vertical,
    Horizontal,
}
