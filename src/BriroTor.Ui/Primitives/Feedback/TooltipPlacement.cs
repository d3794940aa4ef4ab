namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// Where a <see cref="Tooltip"/> shows beside its anchor; below is the default.
/// </summary>
public enum TooltipPlacement
{
    Below = 0,
    Left = 1,
    Right = 2,
}
