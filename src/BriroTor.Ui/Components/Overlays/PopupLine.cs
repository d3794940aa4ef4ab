namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// A line of a popup, the one cell that can be picked. Lines are told apart by <see cref="Key"/>, so
/// a line rebuilt with the same key is the same line.
/// </summary>
public sealed record PopupLine : PopupCell
{
    /// <summary>Stable identity, handed back when the line is picked.</summary>
    public required string Key { get; init; }

    /// <summary>The line's text.</summary>
    public required string Label { get; init; }

    /// <summary>Icon name before the label; a checked line without one shows the checkmark.</summary>
    public string? Icon { get; init; }

    /// <summary>Secondary text under the label, e.g. why the line is disabled.</summary>
    public string? Hint { get; init; }

    /// <summary>The keyboard shortcut shown at the line's end.</summary>
    public string? Shortcut { get; init; }

    /// <summary>Whether the line is the current choice.</summary>
    public bool Checked { get; init; }

    /// <summary>Whether the line ignores picks.</summary>
    public bool Disabled { get; init; }

    /// <summary>The lines of the flyout this line opens instead of being chosen; null for a plain line.</summary>
    public IReadOnlyList<PopupCell>? Children { get; init; }

    /// <summary>The flyout's lines, the same as <see cref="Children"/>: what the chevron, ARIA and ArrowRight read.</summary>
    public IReadOnlyList<PopupCell>? Submenu => Children;

    /// <summary>The secondary action offered on the selected line; none when null.</summary>
    public PopupLineAction? Action { get; init; }

    /// <summary>The project the line stands for, drawn with its icon and path; null for a plain line.</summary>
    public PopupProject? Project { get; init; }
}
