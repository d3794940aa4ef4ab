namespace BriroTor.Contracts.Layout;

/// <summary>
/// Left is zero and so is the default side.
/// </summary>
public enum ExplorerSide
{
    Left = 0,
    Right = 1,
    Bottom = 2,
    Floating = 3,
}
