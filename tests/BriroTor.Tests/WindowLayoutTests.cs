/*
 * Checks saving and reading one window's layout through the dispatcher of an AppHost, keyed by a
 * window id. An unsaved window reads the defaults, and a saved layout reads back field by field. A
 * floating explorer saved without bounds reads back docked on its dock side.
 */
using BriroTor.Application.Layout;
using BriroTor.Contracts.Layout;

namespace BriroTor.Tests;

public sealed class WindowLayoutTests
{
    [Fact]
    public async Task A_window_layout_is_the_default_until_saved_and_then_read_back()
    {
        // A new host and a new id, so no layout has been saved for this window.
        var app = new AppHost();
        var id = Guid.NewGuid();
        var before = await app.Dispatcher.QueryAsync(new GetWindowLayout(id));
        // Copies the defaults and changes every field the test reads back.
        var left = before with
        {
            ExplorerSide = ExplorerSide.Floating,
            DockSide = ExplorerSide.Right,
            Floating = new FloatingBoundsView { X = 10, Y = 20, Width = 300, Height = 200 },
            EditorSplit = 0.3,
            ShowInternalTopics = false,
            Columns = new Dictionary<string, IReadOnlyDictionary<string, int>> { ["messages"] = new Dictionary<string, int> { ["offset"] = 80 } },
        };

        await app.Dispatcher.SendAsync(new SaveWindowLayout(id, left));
        var after = await app.Dispatcher.QueryAsync(new GetWindowLayout(id));

        // The defaults: explorer on the left, internal topics shown, editor split in half.
        Assert.Equal((ExplorerSide.Left, true, 0.5), (before.ExplorerSide, before.ShowInternalTopics, before.EditorSplit));
        Assert.Equal((ExplorerSide.Floating, ExplorerSide.Right, left.Floating, 0.3, false), (after.ExplorerSide, after.DockSide, after.Floating, after.EditorSplit, after.ShowInternalTopics));
        Assert.Equal(80, after.Columns["messages"]["offset"]);
    }

    [Fact]
    public async Task A_floating_explorer_with_no_bounds_is_kept_docked_on_its_dock_side()
    {
        var app = new AppHost();
        var id = Guid.NewGuid();
        var layout = await app.Dispatcher.QueryAsync(new GetWindowLayout(id));

        // Floating with no bounds cannot be placed, so the saved layout falls back to DockSide.
        await app.Dispatcher.SendAsync(new SaveWindowLayout(id, layout with { ExplorerSide = ExplorerSide.Floating, DockSide = ExplorerSide.Bottom, Floating = null }));

        Assert.Equal(ExplorerSide.Bottom, (await app.Dispatcher.QueryAsync(new GetWindowLayout(id))).ExplorerSide);
    }
}
