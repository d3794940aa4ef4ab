using System.Globalization;
using BriroTor.Ui.Components.Overlays;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Trees;

/// <summary>
/// A keyboard-driven hierarchical tree: one tab stop for the whole widget, arrows move
/// through it, each node is a row wired for <c>aria-activedescendant</c>. The parent owns
/// both <see cref="Expanded"/> and <see cref="Selected"/> so it can load, filter and
/// survive tab switches.
/// </summary>
public sealed partial class Tree : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Scrolling confined to this pane, so a jump reveals the row without moving what is around the tree.
    /// Kept on the first render and released on dispose.
    /// </summary>
    private const string TheScript = "./_content/BriroTor.Ui/Components/Trees/Tree.razor.js";

    private ElementReference _tree;
    private IJSObjectReference? _module;
    private bool _reveal;

    [Parameter, EditorRequired]
    public required string Id { get; set; }

    /// <summary>The accessible name of the tree.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>What to draw. A new list is a redraw, so return stable instances for branches not yet entered.</summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<TreeItem> Items { get; set; }

    /// <summary>The branches the user has opened, which the parent holds so reopening a tab restores the shape of the work.</summary>
    [Parameter]
    public IReadOnlySet<string> Expanded { get; set; } = new HashSet<string>(StringComparer.Ordinal);

    [Parameter]
    public EventCallback<IReadOnlySet<string>> ExpandedChanged { get; set; }

    /// <summary>The row the keyboard is on, by <see cref="TreeItem.Key"/>; null until the user meets the tree.</summary>
    [Parameter]
    public string? Selected { get; set; }

    [Parameter]
    public EventCallback<string?> SelectedChanged { get; set; }

    /// <summary>Where a row's menu opens; the parent answers with the menu for that row.</summary>
    [Parameter]
    public EventCallback<TreeMenuRequest> OnMenu { get; set; }

    /// <summary>Enter or a double-click on a row; a branch is activated too, rather than expanded.</summary>
    [Parameter]
    public EventCallback<string> OnActivate { get; set; }

    /// <summary>The user asked to find in the tree (Cmd/Ctrl+F); the parent owns the search so it can widen it to load the branches the answer sits under.</summary>
    [Parameter]
    public EventCallback OnFind { get; set; }

    [Inject]
    private IJSRuntime Scripts { get; set; } = null!;

    /// <summary>What is drawn, with the branches each open one expands into - recomputed on each read.</summary>
    private IReadOnlyList<Row> Rows
    {
        get
        {
            var rows = new List<Row>();
            Add(Items, 1, null);
            return rows;

            void Add(IReadOnlyList<TreeItem> items, int level, TreeItem? parent)
            {
                foreach (var item in items)
                {
                    // Ids come from the row's position in the drawn list, not from its item, so
                    // opening or closing a branch above a row gives it a new id. With Id "t", the
                    // third drawn row is "t-node-2".
                    rows.Add(new Row(item, level, parent, string.Create(CultureInfo.InvariantCulture, $"{Id}-node-{rows.Count}")));

                    if (item.Children is { } children && IsOpen(item))
                        Add(children, level + 1, item);
                }
            }
        }
    }

    /// <summary>The id of the drawn row the keyboard is on, for <c>aria-activedescendant</c>.</summary>
    private string? ActiveRow
        => Rows.FirstOrDefault(row => row.Item.Key == Selected)?.Id;

    public Task FocusAsync()
        => _tree.FocusAsync().AsTask();

    /// <summary>Takes the keyboard on the first real row - or just the tree, while it is empty.</summary>
    public async Task SelectFirstAsync()
    {
        if (Rows.FirstOrDefault(row => !row.Item.Placeholder) is { } first)
            await MoveAsync(first);

        await FocusAsync();
    }

    /// <summary>
    /// Teardown must not fail just because the remote circuit is already gone.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // The module is null when the first render never finished its import. In that case there
        // is nothing to release.
        if (_module is null)
            return;

        try
        {
            await _module.InvokeVoidAsync("release", _tree);
            await _module.DisposeAsync();
        }
        catch (JSDisconnectedException)
        {
            // Already gone.
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);
            await _module.InvokeVoidAsync("keep", _tree);
        }

        // The flag is cleared before the await, so a render that happens during the call does not
        // reveal a second time.
        if (_reveal && _module is not null)
        {
            _reveal = false;
            await _module.InvokeVoidAsync("reveal", _tree);
        }
    }

    private bool IsOpen(TreeItem item)
        => item.IsBranch && Expanded.Contains(item.Key);

    /// <summary>
    /// Reselecting the current row raises no SelectedChanged, so the parent does no redundant work.
    /// </summary>
    private Task SelectAsync(string key)
        => key == Selected ? Task.CompletedTask : SelectedChanged.InvokeAsync(key);

    private async Task ToggleAsync(TreeItem item)
    {
        // The set is copied so the parent's instance is never changed in place. The parent always
        // gets a new set through ExpandedChanged.
        var expanded = new HashSet<string>(Expanded, StringComparer.Ordinal);

        // Remove returning false means the branch was closed, so it is opened. Otherwise the
        // removal has already closed it.
        if (!expanded.Remove(item.Key))
            expanded.Add(item.Key);

        // Closing under the cursor strands it on a row that is no longer drawn, so it moves up to the branch rather than leaving the keyboard nowhere.
        else if (Selected is { } selected && Holds(item, selected))
            await SelectAsync(item.Key);

        await ExpandedChanged.InvokeAsync(expanded);
    }

    private async Task PressAsync(KeyboardEventArgs pressed)
    {
        // Every key combined with Alt is left to the browser or host.
        if (pressed.AltKey)
            return;

        // Rows is rebuilt on every read, so one snapshot is taken and used for the whole key
        // press.
        var rows = Rows;

        // Cmd+F (Ctrl where that is not the platform's) asks for the parent's search rather than the browser's own: what is on screen may not have been loaded whole, so only the parent can widen the search.
        if (pressed is { Key: "f" or "F", ShiftKey: false } && (pressed.MetaKey || pressed.CtrlKey))
        {
            await OnFind.InvokeAsync();
            return;
        }

        // The ContextMenu key and Shift+F10 are the two keyboard ways to open a row's menu. With
        // no row selected, nothing opens.
        if (pressed is { Key: "ContextMenu" } or { Key: "F10", ShiftKey: true })
        {
            // The menu belongs to the row the keyboard is on, and opens from that row.
            if (rows.FirstOrDefault(row => row.Item.Key == Selected) is { } at)
                await AskMenuAsync(at.Item.Key, PopupOrigin.Beside(at.Id));

            return;
        }

        if (pressed.Key == "Enter")
        {
            // Enter activates the selected row, as long as it is still drawn.
            if (Selected is { } selected && rows.Any(row => row.Item.Key == selected))
                await ActivateAsync(selected);

            return;
        }

        var visible = rows
            .Where(row => !row.Item.Placeholder)
            .ToArray();

        // A tree with no rows, or only placeholders, leaves arrow keys with nowhere to go.
        if (visible.Length == 0)
            return;

        // This is -1 when the selection is null, is a placeholder, or is hidden inside a closed
        // branch. The arrows then start again from the first visible row.
        var index = Array.FindIndex(visible, row => row.Item.Key == Selected);
        var current = index < 0 ? null : visible[index];

        switch (pressed.Key)
        {
            case "ArrowDown":
                // The index is clamped, not wrapped. With 5 visible rows, ArrowDown on index 4
                // stays on index 4.
                await MoveAsync(current is null ? visible[0] : visible[Math.Min(index + 1, visible.Length - 1)]);
                break;

            case "ArrowUp":
                // ArrowUp on index 0 stays on index 0.
                await MoveAsync(current is null ? visible[0] : visible[Math.Max(index - 1, 0)]);
                break;

            // ArrowRight on a leaf, or with nothing selected, matches no case and does nothing.
            case "ArrowRight" when current?.Item is { IsBranch: true }:

                // Open, then onto the first child - the tree's usual way down.
                if (IsOpen(current.Item))
                {
                    // An open branch draws its children, so the first non-placeholder child is
                    // always in the visible list.
                    if (current.Item.Children!.FirstOrDefault(child => !child.Placeholder) is { } first)
                        await MoveAsync(visible.First(row => row.Item.Key == first.Key));
                }

                else
                    await ToggleAsync(current.Item);

                break;

            // ArrowLeft on a closed top-level row has no parent and does nothing.
            case "ArrowLeft" when current is not null:

                // Close a branch that is open; otherwise step out to the one holding this row.
                if (IsOpen(current.Item))
                    await ToggleAsync(current.Item);

                else if (current.Parent is { } parent)
                    await MoveAsync(rows.First(row => row.Item.Key == parent.Key));

                break;
        }
    }

    /// <summary>
    /// The semantic act, kept apart from Enter so a toolbar button is not a fake key press:
    /// a row is opened by activation and merely selected by traversal.
    /// </summary>
    private Task ActivateAsync(string key)
        => OnActivate.InvokeAsync(key);

    private async Task AskMenuAsync(string key, PopupOrigin origin)
    {
        // The row is selected before its menu is requested, so the parent sees the menu's row as
        // the current selection.
        await SelectAsync(key);
        await OnMenu.InvokeAsync(new TreeMenuRequest { Key = key, Origin = origin });
    }

    private async Task MoveAsync(Row row)
    {
        // The flag is set before the selection changes, so the render that selection causes
        // scrolls the new row into view.
        _reveal = true;
        await SelectAsync(row.Item.Key);
    }

    /// <summary>
    /// This searches all descendants, including those under closed branches, because the selection
    /// can sit deep inside a branch that is being closed.
    /// </summary>
    private static bool Holds(TreeItem branch, string key)
        => branch.Children?
                 .Any(child => child.Key == key || Holds(child, key))
           ?? false;

    /// <summary>
    /// A row as drawn, which is also where the keyboard walks. <see cref="Id"/> is what
    /// <c>aria-activedescendant</c> points at.
    /// </summary>
    private sealed record Row(TreeItem Item, int Level, TreeItem? Parent, string Id);
}
