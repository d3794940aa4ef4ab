namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// Where a <see cref="ToolWindow"/> docks, the same sides as the explorer's saved side; left is
/// the default.
/// </summary>
public enum ToolWindowPlacement
{
    Left = 0,
    Right = 1,
    Bottom = 2,
    Floating = 3,
}
