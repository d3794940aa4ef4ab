/*
 * Maps window layouts between the domain record and the contract view, in both directions.
 * LayoutOf picks a factory by side, then applies the split, the topic flag, the kept dialog sizes
 * and each column width in turn, each step giving a new layout.
 */
using BriroTor.Contracts.Layout;
using BriroTor.Domain.Layout;

namespace BriroTor.Application.Layout;

internal static class WindowLayoutTranslation
{
    public static WindowLayoutView ViewOf(WindowLayout layout) => new()
    {
        ExplorerWidth = layout.ClusterExplorerWidth,
        ExplorerHeight = layout.ClusterExplorerHeight,
        ExplorerSide = SideOf(layout.ExplorerSide),
        DockSide = SideOf(layout.DockSide),
        Floating = layout.Floating is { } floating
            ? new FloatingBoundsView { X = floating.X, Y = floating.Y, Width = floating.Width, Height = floating.Height }
            : null,
        EditorSplit = layout.EditorSplit,
        ShowInternalTopics = layout.ShowInternalTopics,
        Columns = layout.Columns,
    };

    /// <summary>
    /// The view as a layout, carrying over the dialog sizes of <paramref name="kept"/>, which the
    /// view does not hold.
    /// </summary>
    public static WindowLayout LayoutOf(WindowLayoutView view, WindowLayout kept)
    {
        // FloatingBounds.At clamps each side to at least one pixel, so a view width of 0 becomes
        // 1.
        var floating = view.Floating is { } bounds ? FloatingBounds.At(bounds.X, bounds.Y, bounds.Width, bounds.Height) : null;
        // Floating with no bounds to float at has nowhere to be, so it docks on its dock side.
        var layout = view.ExplorerSide == ExplorerSide.Floating && floating is not null
            ? WindowLayout.FloatingAt(view.ExplorerWidth, view.ExplorerHeight, SideOf(view.DockSide), floating)
            : WindowLayout.Of(view.ExplorerWidth, view.ExplorerHeight,
                SideOf(view.ExplorerSide == ExplorerSide.Floating ? view.DockSide : view.ExplorerSide), floating);

        // Dialog sizes come from the kept layout because the view has none. Without this step,
        // every window save would erase the saved dialog sizes.
        layout = layout.WithEditorSplit(view.EditorSplit).WithInternalTopicsShown(view.ShowInternalTopics).WithDialogs(kept.Dialogs);
        // Columns are applied one at a time. A blank table or column name makes WithColumnWidth
        // throw, which fails the whole mapping.
        foreach (var (table, columns) in view.Columns)
        {
            foreach (var (column, width) in columns)
            {
                layout = layout.WithColumnWidth(table, column, width);
            }
        }

        return layout;
    }

    /// <summary>
    /// Both SideOf overloads send any unmatched value, Left included, to Left, so an out-of-range
    /// enum value still maps to a side.
    /// </summary>
    private static ExplorerSide SideOf(ToolWindowSide side) => side switch
    {
        ToolWindowSide.Right => ExplorerSide.Right,
        ToolWindowSide.Bottom => ExplorerSide.Bottom,
        ToolWindowSide.Floating => ExplorerSide.Floating,
        _ => ExplorerSide.Left,
    };

    private static ToolWindowSide SideOf(ExplorerSide side) => side switch
    {
        ExplorerSide.Right => ToolWindowSide.Right,
        ExplorerSide.Bottom => ToolWindowSide.Bottom,
        ExplorerSide.Floating => ToolWindowSide.Floating,
        _ => ToolWindowSide.Left,
    };
}
