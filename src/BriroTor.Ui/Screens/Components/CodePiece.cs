/*
 * Pairs a required Kind label with its Text in an immutable record.
 */
namespace BriroTor.Ui.Screens.Components
{
    internal sealed record CodePiece
    {
        public required string Kind { get; init; }
        public required string Text { get; init; }
    }
}
