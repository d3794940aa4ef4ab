namespace BriroTor.Ui.Components.Overlays;

/// <summary>The floor the popup script keeps a resizable popup's grip above.</summary>
public sealed record PopupResizeOptions
{
    /// <summary>The narrowest the popup can be dragged.</summary>
    public required int MinimumWidth { get; init; }

    /// <summary>The shortest the popup can be dragged.</summary>
    public required int MinimumHeight { get; init; }
}
