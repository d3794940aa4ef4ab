namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// What the popup script measured on opening: the popup's natural size, the viewport, and the
/// box of the element it opens from.
/// </summary>
public sealed record PopupMeasure
{
    /// <summary>The popup's natural width.</summary>
    public required double Width { get; init; }

    /// <summary>The popup's natural height.</summary>
    public required double Height { get; init; }

    /// <summary>The viewport's width.</summary>
    public required double ViewportWidth { get; init; }

    /// <summary>The viewport's height.</summary>
    public required double ViewportHeight { get; init; }

    /// <summary>The origin element's left edge; null when the popup opens at a point or the element is gone.</summary>
    public double? OriginLeft { get; init; }

    /// <summary>The origin element's top edge.</summary>
    public double? OriginTop { get; init; }

    /// <summary>The origin element's right edge.</summary>
    public double? OriginRight { get; init; }

    /// <summary>The origin element's bottom edge.</summary>
    public double? OriginBottom { get; init; }
}
