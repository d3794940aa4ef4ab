namespace BriroTor.Ui.Components.Overlays;

/// <summary>A popup's heading, not a line to pick.</summary>
public sealed record PopupHeader : PopupCell
{
    /// <summary>The heading's text.</summary>
    public required string Text { get; init; }
}
