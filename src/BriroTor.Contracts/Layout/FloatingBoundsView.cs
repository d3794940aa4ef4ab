namespace BriroTor.Contracts.Layout;

/// <summary>
/// Where a floating tool window sits and how big it is, in whole pixels.
/// </summary>
public sealed record FloatingBoundsView
{
    public required int X { get; init; }

    public required int Y { get; init; }

    public required int Width { get; init; }

    public required int Height { get; init; }
}
