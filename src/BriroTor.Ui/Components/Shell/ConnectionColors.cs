using BriroTor.Contracts.Connections;
using BriroTor.Ui.Primitives.Feedback;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// A saved connection's colour as the project colour its icons are painted in.
/// </summary>
public static class ConnectionColors
{
    /// <summary>
    /// The two enums name the same nine colours, so the mapping goes by name; a colour with no
    /// project counterpart throws rather than painting the wrong one.
    /// </summary>
    public static ProjectColor Of(ConnectionColor color) =>
        Enum.TryParse<ProjectColor>(color.ToString(), out var project) && Enum.IsDefined(project)
            ? project
            : throw new ArgumentOutOfRangeException(nameof(color), color, "The colour has no project colour.");
}
