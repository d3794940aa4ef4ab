namespace BriroTor.Domain.Layout;

/// <summary>
/// How one cluster's window was left: where the cluster explorer sits and how big it is, how the editor
/// is split, whether internal topics show, the widths of table columns and the sizes of dialogs.
/// </summary>
/// <remarks>
/// Every change gives a new layout and leaves this one as it was.
/// </remarks>
public sealed record WindowLayout
{
    /// <summary>The explorer's width when none was saved.</summary>
    public const int DefaultExplorerWidth = 280;

    /// <summary>The explorer's height, docked at the bottom or floating, when none was saved.</summary>
    public const int DefaultExplorerHeight = 268;

    /// <summary>The editor's split when none was saved: half and half.</summary>
    public const double DefaultEditorSplit = 0.5;

    private WindowLayout(int width, int height, ToolWindowSide explorerSide, ToolWindowSide dockSide, FloatingBounds? floating)
    {
        ClusterExplorerWidth = width;
        ClusterExplorerHeight = height;
        ExplorerSide = explorerSide;
        DockSide = dockSide;
        Floating = floating;
    }

    /// <summary>The layout of a window nothing was saved for: the explorer docked left.</summary>
    public static WindowLayout Default { get; } = Of(DefaultExplorerWidth);

    /// <summary>The explorer's width, in pixels.</summary>
    public int ClusterExplorerWidth { get; }

    /// <summary>The explorer's height, in pixels, when it docks at the bottom.</summary>
    public int ClusterExplorerHeight { get; }

    /// <summary>Where the explorer is: docked on a side, or <see cref="ToolWindowSide.Floating"/>.</summary>
    public ToolWindowSide ExplorerSide { get; }

    /// <summary>The side the explorer docks on; while it floats, the side it docks back to.</summary>
    public ToolWindowSide DockSide { get; }

    /// <summary>Where the explorer floats, or last floated; <c>null</c> when it never floated.</summary>
    public FloatingBounds? Floating { get; }

    /// <summary>The share of the editor its first pane takes, from 0 to 1.</summary>
    public double EditorSplit { get; private init; } = DefaultEditorSplit;

    /// <summary>Whether the explorer lists the cluster's internal topics.</summary>
    public bool ShowInternalTopics { get; private init; } = true;

    /// <summary>The widths of table columns, by table and then by column.</summary>
    public IReadOnlyDictionary<string, IReadOnlyDictionary<string, int>> Columns { get; private init; } =
        new Dictionary<string, IReadOnlyDictionary<string, int>>(StringComparer.Ordinal);

    /// <summary>The sizes dialogs were left at, by the dialog's key.</summary>
    public IReadOnlyDictionary<string, DialogSize> Dialogs { get; private init; } =
        new Dictionary<string, DialogSize>(StringComparer.Ordinal);

    /// <summary>The default layout with the explorer <paramref name="width"/> wide.</summary>
    public static WindowLayout Of(int width) =>
        new(width, DefaultExplorerHeight, ToolWindowSide.Left, ToolWindowSide.Left, null);

    /// <summary>
    /// The explorer docked on <paramref name="side"/>, keeping <paramref name="floating"/> as where it
    /// floats when floated again.
    /// </summary>
    public static WindowLayout Of(int width, int height, ToolWindowSide side, FloatingBounds? floating) =>
        new(width, height, side, side, floating);

    /// <summary>The explorer floating at <paramref name="bounds"/>, docking back on <paramref name="dockSide"/>.</summary>
    public static WindowLayout FloatingAt(int width, int height, ToolWindowSide dockSide, FloatingBounds bounds)
    {
        ArgumentNullException.ThrowIfNull(bounds);
        return new(width, height, ToolWindowSide.Floating, dockSide, bounds);
    }

    /// <summary>The same layout with the editor split at <paramref name="split"/>.</summary>
    public WindowLayout WithEditorSplit(double split) => this with { EditorSplit = split };

    public WindowLayout WithInternalTopicsShown(bool shown) => this with { ShowInternalTopics = shown };

    /// <summary>The same layout with one column of one table <paramref name="width"/> wide.</summary>
    public WindowLayout WithColumnWidth(string table, string column, int width)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(table);
        ArgumentException.ThrowIfNullOrWhiteSpace(column);

        var columns = new Dictionary<string, IReadOnlyDictionary<string, int>>(Columns, StringComparer.Ordinal)
        {
            [table] = new Dictionary<string, int>(Columns.GetValueOrDefault(table) ?? new Dictionary<string, int>(), StringComparer.Ordinal)
            {
                [column] = width,
            },
        };
        return this with { Columns = columns };
    }

    /// <summary>The same layout with the dialog under <paramref name="key"/> remembered at <paramref name="size"/>.</summary>
    public WindowLayout WithDialogSize(string key, DialogSize size)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentNullException.ThrowIfNull(size);

        return this with { Dialogs = new Dictionary<string, DialogSize>(Dialogs, StringComparer.Ordinal) { [key] = size } };
    }

    /// <summary>The same layout with <paramref name="dialogs"/> as every dialog size it remembers.</summary>
    public WindowLayout WithDialogs(IReadOnlyDictionary<string, DialogSize> dialogs)
    {
        ArgumentNullException.ThrowIfNull(dialogs);
        return this with { Dialogs = new Dictionary<string, DialogSize>(dialogs, StringComparer.Ordinal) };
    }

    /// <summary>The size the dialog under <paramref name="key"/> was left at, or <c>null</c> when none was kept.</summary>
    public DialogSize? DialogSizeOf(string key) => Dialogs.GetValueOrDefault(key);
}
