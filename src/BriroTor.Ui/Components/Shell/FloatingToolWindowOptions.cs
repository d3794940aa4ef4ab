namespace BriroTor.Ui.Components.Shell;

/// <summary>Size limits for one floating tool window.</summary>
public sealed record FloatingToolWindowOptions
{
    /// <summary>Minimum rendered width in pixels.</summary>
    public required int MinimumWidth { get; init; }

    /// <summary>Minimum rendered height in pixels.</summary>
    public required int MinimumHeight { get; init; }

    /// <summary>Largest permitted rendered dimension as a percentage.</summary>
    public required int MaximumPercent { get; init; }

    /// <summary>Visible header height in pixels.</summary>
    public required int Header { get; init; }
}
