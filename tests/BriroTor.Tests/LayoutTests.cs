/*
 * Checks dialog sizes and window layouts: a size saved through the dispatcher is read back with
 * its height raised to the least length, a dialog is capped at 90% of the window but kept at its
 * minimum, and saved layouts belong to one connection while dialog sizes are shared.
 */
using BriroTor.Application.Layout;
using BriroTor.Contracts.Layout;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Layout;

namespace BriroTor.Tests;

public sealed class LayoutTests
{
    [Fact]
    public async Task A_dialog_size_is_unknown_until_saved_and_then_read_back()
    {
        var app = new AppHost();

        var before = await app.Dispatcher.QueryAsync(new GetDialogSize("topic.create"));
        // A height of 0 is below the least length, so it comes back raised.
        await app.Dispatcher.SendAsync(new SaveDialogSize("topic.create", new DialogSizeView { Width = 640, Height = 0 }));
        var after = await app.Dispatcher.QueryAsync(new GetDialogSize("topic.create"));

        Assert.Null(before);
        Assert.Equal(new DialogSizeView { Width = 640, Height = DialogSize.LeastLength }, after);
    }

    [Fact]
    public void A_dialog_is_capped_at_ninety_percent_of_the_window_but_never_below_its_minimum()
    {
        // After the size come least width and height, then window width and height: width 1200 is
        // capped at 90% of 1000 = 900, height 100 raised to its least, 300.
        Assert.Equal(new DialogSizeView { Width = 900, Height = 300 }, DialogSizing.Within(new DialogSizeView { Width = 1200, Height = 100 }, 200, 300, 1000, 1000));
        // Width is capped to 90 but the least width 200 wins; height 90% of 333 = 299.7 is kept as
        // 299.
        Assert.Equal(new DialogSizeView { Width = 200, Height = 299 }, DialogSizing.Within(new DialogSizeView { Width = 500, Height = 500 }, 200, 10, 100, 333));
    }

    [Fact]
    public void A_saved_layout_is_its_connections_own_and_keeps_the_dialog_sizes_shared_by_all()
    {
        var prod = new ConnectionId(Guid.NewGuid());
        var floating = WindowLayout.FloatingAt(300, 200, ToolWindowSide.Right, FloatingBounds.At(10, 20, 300, 200)).WithColumnWidth("messages", "offset", 80);

        var layouts = WindowLayouts.None
            .WithDialogSize("produce", DialogSize.Of(500, 400))
            .Saved(prod, floating);

        Assert.Same(floating, layouts.For(prod));
        Assert.Equal(ToolWindowSide.Floating, layouts.For(prod).ExplorerSide);
        Assert.Equal(80, layouts.For(prod).Columns["messages"]["offset"]);
        Assert.Equal(DialogSize.Of(500, 400), layouts.DialogSizeOf("produce"));
        Assert.Equal(DialogSize.Of(500, 400), layouts.For(new ConnectionId(Guid.NewGuid())).DialogSizeOf("produce"));
        Assert.Same(layouts.Default, layouts.Without(prod).For(prod));
    }
}
