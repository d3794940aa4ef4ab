namespace BriroTor.Contracts.Layout;

/// <summary>
/// The size of a dialog in whole pixels on both axes, without a position.
/// </summary>
public sealed record DialogSizeView
{
    /// <summary>
    /// Whole pixels on each axis; nothing here rejects zero or negative values.
    /// </summary>
    public required int Width { get; init; }

    public required int Height { get; init; }
}
