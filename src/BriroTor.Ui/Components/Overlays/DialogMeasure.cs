namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// Width and height requested for a dialog.
/// </summary>
public sealed record DialogMeasure
{
    /// <summary>Requested layout width.</summary>
    public required int Width { get; init; }

    /// <summary>Requested layout height.</summary>
    public required int Height { get; init; }
}
