namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// Where a floating popup opens: at a point, below an element, or beside an element (a flyout).
/// </summary>
public sealed record PopupOrigin
{
    private PopupOrigin(PopupOriginKind kind, double x, double y, string? elementId)
    {
        Kind = kind;
        X = x;
        Y = y;
        ElementId = elementId;
    }

    /// <summary>How the popup is anchored.</summary>
    internal PopupOriginKind Kind { get; }

    /// <summary>The point's left, in viewport pixels; zero unless <see cref="At"/>.</summary>
    public double X { get; }

    /// <summary>The point's top, in viewport pixels; zero unless <see cref="At"/>.</summary>
    public double Y { get; }

    /// <summary>The id of the element the popup opens from; null for a point.</summary>
    public string? ElementId { get; }

    /// <summary>At a point, e.g. where the pointer was right-clicked.</summary>
    public static PopupOrigin At(double x, double y) => new(PopupOriginKind.At, x, y, null);

    /// <summary>Below an element, its left edges aligned, e.g. the menu of a button.</summary>
    public static PopupOrigin Beside(string elementId) => new(PopupOriginKind.Beside, 0, 0, elementId);

    /// <summary>To the right of an element, its top edges aligned, e.g. the flyout of a line.</summary>
    public static PopupOrigin Aside(string elementId) => new(PopupOriginKind.Aside, 0, 0, elementId);
}
