namespace BriroTor.Contracts.Layout;

/// <summary>
/// How one cluster's window was left: where the explorer sits and how big it is, how the editor is
/// split, whether internal topics show, and the widths of table columns.
/// </summary>
public sealed record WindowLayoutView
{
    /// <summary>The explorer's width when docked at a side, in pixels.</summary>
    public required int ExplorerWidth { get; init; }

    /// <summary>The explorer's height when docked at the bottom, in pixels.</summary>
    public required int ExplorerHeight { get; init; }

    /// <summary>Where the explorer is: docked on a side, or floating.</summary>
    public required ExplorerSide ExplorerSide { get; init; }

    /// <summary>The side the explorer docks on; while it floats, the side it docks back to.</summary>
    public required ExplorerSide DockSide { get; init; }

    /// <summary>Where the explorer floats, or last floated; null when it never floated.</summary>
    public FloatingBoundsView? Floating { get; init; }

    /// <summary>The share of the editor its first group takes, from 0 to 1.</summary>
    public required double EditorSplit { get; init; }

    public required bool ShowInternalTopics { get; init; }

    /// <summary>The widths of table columns, by table and then by column.</summary>
    public required IReadOnlyDictionary<string, IReadOnlyDictionary<string, int>> Columns { get; init; }
}
