namespace BriroTor.Domain.Layout;

/// <summary>Where a floating tool window sits and how big it is, in whole pixels.</summary>
public sealed record FloatingBounds
{
    private FloatingBounds(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public int X { get; }

    public int Y { get; }

    public int Width { get; }

    public int Height { get; }

    /// <summary>Bounds at <paramref name="x"/>, <paramref name="y"/>; no side of less than one pixel.</summary>
    public static FloatingBounds At(int x, int y, int width, int height) =>
        new(x, y, Math.Max(width, 1), Math.Max(height, 1));
}
