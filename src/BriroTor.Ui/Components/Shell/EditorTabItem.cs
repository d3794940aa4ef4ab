namespace BriroTor.Ui.Components.Shell;

/// <summary>One tab of an <see cref="EditorTabs"/> bar.</summary>
public sealed record EditorTabItem
{
    /// <summary>Stable tab identity.</summary>
    public required string Key { get; init; }

    /// <summary>Visible tab label.</summary>
    public required string Text { get; init; }

    /// <summary>Icon name shown before the label; none when null.</summary>
    public string? Icon { get; init; }

    /// <summary>The tooltip, e.g. the full name a shortened label stands for.</summary>
    public string? Title { get; init; }

    /// <summary>Identifier of the panel the tab controls.</summary>
    public string? Controls { get; init; }
}
