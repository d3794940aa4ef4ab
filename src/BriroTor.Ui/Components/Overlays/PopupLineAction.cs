namespace BriroTor.Ui.Components.Overlays;

/// <summary>A line's secondary action: an icon button on the selected line, or Ctrl/Meta with a pick.</summary>
public sealed record PopupLineAction
{
    /// <summary>The button's icon name.</summary>
    public required string Icon { get; init; }

    /// <summary>The button's accessible name and tooltip.</summary>
    public required string Label { get; init; }
}
