namespace BriroTor.Ui.Components.Overlays;

/// <summary>A closing note under a popup's lines, not a line to pick.</summary>
public sealed record PopupFooter : PopupCell
{
    /// <summary>The note's text.</summary>
    public required string Text { get; init; }
}
