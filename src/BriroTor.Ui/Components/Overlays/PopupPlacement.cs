namespace BriroTor.Ui.Components.Overlays;

/// <summary>Where a floating popup's top-left corner goes, in viewport pixels.</summary>
public sealed record PopupPlacement
{
    public required double Left { get; init; }

    public required double Top { get; init; }

    /// <summary>
    /// Places a measured popup at its origin. It opens down and to the right of a point, below an
    /// element, or to the right of an element; where that runs past the viewport it flips to the
    /// other side, and it is then kept inside the viewport.
    /// </summary>
    public static PopupPlacement Place(PopupMeasure measure, PopupOrigin origin)
    {
        ArgumentNullException.ThrowIfNull(measure);
        ArgumentNullException.ThrowIfNull(origin);

        // An element the script could not find leaves its box unknown; the popup then opens at the
        // viewport's corner.
        var left = measure.OriginLeft ?? origin.X;
        var top = measure.OriginTop ?? origin.Y;
        var right = measure.OriginRight ?? left;
        var bottom = measure.OriginBottom ?? top;

        var (x, y) = origin.Kind switch
        {
            PopupOriginKind.Beside => (
                Fit(left, right - measure.Width, measure.Width, measure.ViewportWidth),
                Fit(bottom, top - measure.Height, measure.Height, measure.ViewportHeight)),
            PopupOriginKind.Aside => (
                Fit(right, left - measure.Width, measure.Width, measure.ViewportWidth),
                Fit(top, bottom - measure.Height, measure.Height, measure.ViewportHeight)),
            _ => (
                Fit(left, left - measure.Width, measure.Width, measure.ViewportWidth),
                Fit(top, top - measure.Height, measure.Height, measure.ViewportHeight)),
        };

        return new PopupPlacement { Left = x, Top = y };
    }

    /// <summary>
    /// The preferred start when the length fits after it, else the flipped one when that fits,
    /// else the preferred start pulled back inside the room.
    /// </summary>
    private static double Fit(double preferred, double flipped, double length, double room)
    {
        if (preferred + length <= room) return Math.Max(0, preferred);
        if (flipped >= 0) return flipped;
        return Math.Max(0, Math.Min(preferred, room - length));
    }
}
