namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// The identity colours a project icon is filled with, the same nine and in the same
/// order as the saved connection's colour. The lowercased name picks the CSS variables.
/// </summary>
public enum ProjectColor
{
    Amber = 0,
    Rust = 1,
    Olive = 2,
    Grass = 3,
    Ocean = 4,
    Sky = 5,
    Cobalt = 6,
    Violet = 7,
    Plum = 8,
}
