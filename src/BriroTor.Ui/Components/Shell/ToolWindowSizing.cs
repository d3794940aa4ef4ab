using BriroTor.Contracts.Layout;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The sizes tool windows keep to: the cluster explorer's limits before its area is measured, and a
/// floating window's bounds fitted to the area it floats in.
/// </summary>
public static class ToolWindowSizing
{
    /// <summary>The explorer's width when docked at a side with nothing saved.</summary>
    public const int ExplorerWidth = 280;

    /// <summary>The explorer's height when docked at the bottom with nothing saved.</summary>
    public const int ExplorerHeight = 268;

    // The floor keeps the tree's names readable; the cap holds until the splitter measures its area.
    private const int ExplorerMinimumWidth = 200;
    private const int ExplorerMinimumHeight = 120;
    private const int UnmeasuredMaximum = 600;

    // The same floor and cap the floating window's script keeps to while it is dragged.
    private const int FloatingMinimumWidth = 180;
    private const int FloatingMinimumHeight = 120;
    private const int FloatingMaximumPercent = 90;

    /// <summary>
    /// The explorer's limits on a side before the area around it is measured: sized by height at
    /// the bottom, by width anywhere else.
    /// </summary>
    public static ToolWindowLimits ClusterExplorerUnmeasured(ExplorerSide side) => side == ExplorerSide.Bottom
        ? new ToolWindowLimits { Default = ExplorerHeight, Minimum = ExplorerMinimumHeight, Maximum = UnmeasuredMaximum }
        : new ToolWindowLimits { Default = ExplorerWidth, Minimum = ExplorerMinimumWidth, Maximum = UnmeasuredMaximum };

    /// <summary>
    /// A floating window's bounds fitted to its area: no larger than the share of the area it may
    /// take nor smaller than its floor, and moved back inside the area where it hangs out.
    /// </summary>
    public static FloatingBoundsView FloatingWithin(FloatingBoundsView bounds, int width, int height)
    {
        ArgumentNullException.ThrowIfNull(bounds);

        var fittedWidth = Fit(bounds.Width, FloatingMinimumWidth, width);
        var fittedHeight = Fit(bounds.Height, FloatingMinimumHeight, height);

        return bounds with
        {
            Width = fittedWidth,
            Height = fittedHeight,
            X = Math.Clamp(bounds.X, 0, Math.Max(0, width - fittedWidth)),
            Y = Math.Clamp(bounds.Y, 0, Math.Max(0, height - fittedHeight)),
        };
    }

    /// <summary>The length kept between the floor and the area's share; the floor wins in a tiny area.</summary>
    private static int Fit(int length, int minimum, int area) =>
        Math.Max(minimum, Math.Min(length, area * FloatingMaximumPercent / 100));
}
