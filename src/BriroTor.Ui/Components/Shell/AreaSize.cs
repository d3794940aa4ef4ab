/*
 * Immutable width and height pair; records compare by value.
 */
namespace BriroTor.Ui.Components.Shell;

public sealed record AreaSize
{
    public required int Width { get; init; }
    public required int Height { get; init; }
}
