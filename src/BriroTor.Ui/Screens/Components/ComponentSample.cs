/*
 * Immutable record of a sample's name, path, initials and project color, all required at creation.
 */
namespace BriroTor.Ui.Screens.Components
{
    internal sealed record ComponentSample
    {
        public required string Name { get; init; }
        public required string Path { get; init; }
        public required string Initials { get; init; }
        public required BriroTor.Ui.Primitives.Feedback.ProjectColor Color { get; init; }
    }
}
