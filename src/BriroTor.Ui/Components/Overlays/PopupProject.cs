using BriroTor.Ui.Primitives.Feedback;

namespace BriroTor.Ui.Components.Overlays;

/// <summary>The project a popup line stands for, drawn as its icon, name and path.</summary>
public sealed record PopupProject
{
    /// <summary>The letters on the project icon.</summary>
    public required string Initials { get; init; }

    /// <summary>The project icon's colour.</summary>
    public required ProjectColor Color { get; init; }

    /// <summary>Whether the project is a favourite, marked with a star.</summary>
    public bool Favorite { get; init; }

    /// <summary>Where the project lives, shown under its name.</summary>
    public required string Path { get; init; }
}
