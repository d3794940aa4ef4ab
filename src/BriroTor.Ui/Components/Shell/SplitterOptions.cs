/*
 * Holds one splitter's settings as required, init-only values: four strings (Orientation, Side,
 * Controls, Variable) and the integers Size, Minimum and Maximum.
 */
namespace BriroTor.Ui.Components.Shell;

public sealed record SplitterOptions
{
    public required string Orientation { get; init; }
    public required string Side { get; init; }
    public required string Controls { get; init; }
    public required string Variable { get; init; }
    public required int Size { get; init; }
    public required int Minimum { get; init; }
    public required int Maximum { get; init; }
}
