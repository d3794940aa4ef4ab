namespace BriroTor.Ui.Components.Shell;

/// <summary>Typed accessibility state for one header tab.</summary>
public sealed record HeaderTabItem
{
    /// <summary>Stable tab identity.</summary>
    public required string Key { get; init; }

    /// <summary>Visible tab label.</summary>
    public required string Text { get; init; }

    /// <summary>Identifier of the controlled tool body.</summary>
    public required string Controls { get; init; }

    /// <summary>Marks the tab as invalid.</summary>
    public bool Invalid { get; init; }
}
