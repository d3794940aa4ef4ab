namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The size a tool window opens at and the range it may be dragged in, in pixels along the axis it
/// is sized on (width when docked at a side, height at the bottom).
/// </summary>
public sealed record ToolWindowLimits
{
    /// <summary>The size with nothing saved.</summary>
    public required int Default { get; init; }

    /// <summary>The smallest it may be dragged to.</summary>
    public required int Minimum { get; init; }

    /// <summary>The largest it may be dragged to.</summary>
    public required int Maximum { get; init; }
}
