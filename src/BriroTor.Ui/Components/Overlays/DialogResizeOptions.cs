namespace BriroTor.Ui.Components.Overlays;

/// <summary>Constraint envelope for the Dialog resize loop.</summary>
public sealed record DialogResizeOptions
{
    /// <summary>Hard floor under the drawing width.</summary>
    public required int MinimumWidth { get; init; }

    /// <summary>Hard floor under the drawing height.</summary>
    public required int MinimumHeight { get; init; }

    /// <summary>
    /// The maximum is a percentage, while the floors above are absolute sizes.
    /// </summary>
    public required int MaximumPercent { get; init; }

    /// <summary>
    /// Required, so an initializer that leaves it out will not compile.
    /// </summary>
    public required bool Centred { get; init; }
}
