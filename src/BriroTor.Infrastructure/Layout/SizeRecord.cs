/*
 * Immutable integer size whose Width and Height must both be set when it is created.
 */
namespace BriroTor.Infrastructure.Layout;

/// <summary>
/// Width/height pair.
/// </summary>
internal sealed record SizeRecord
{
    public required int Width { get; init; }
    public required int Height { get; init; }
}
