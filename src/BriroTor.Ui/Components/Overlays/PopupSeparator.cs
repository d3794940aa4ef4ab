namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// A rule between groups of lines; one with a <see cref="Label"/> heads the group below it, such as
/// a folder's connections.
/// </summary>
public sealed record PopupSeparator : PopupCell
{
    /// <summary>The group's name; null for a plain rule.</summary>
    public string? Label { get; init; }
}
