using BriroTor.Ui.Primitives.Navigation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The application-shell status bar: its breadcrumb <see cref="StatusBarItemKind.Breadcrumb"/>
/// items on the left and its widget item on the right.
///
/// The bar renders as a footer whose breadcrumb trail is a labelled navigation region.
///
/// Keyboard additionally reaches an item directly: <see cref="FocusAsync"/> focuses a named
/// item, so focus moves without firing the item's click.
/// </summary>
public sealed partial class StatusBar : ComponentBase
{
    /// <summary>The breadcrumb levels, outermost first.</summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<StatusBarEntry> Breadcrumbs { get; set; }

    /// <summary>The widget anchored at the trailing end.</summary>
    [Parameter, EditorRequired]
    public required StatusBarEntry Widget { get; set; }

    /// <summary>The accessible name of the breadcrumb trail.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>The <see cref="StatusBarEntry.Key"/> of the selected item, or
    /// <see langword="null"/>.</summary>
    [Parameter]
    public string? Selected { get; set; }

    /// <summary>The item each rendered key names, so <see cref="FocusAsync"/> reaches it by name —
    /// the breadcrumb by its level key, the widget by <see cref="StatusBarEntry.Key"/>.</summary>
    private Dictionary<string, StatusBarItem> Items { get; } = new(StringComparer.Ordinal);

    protected override void OnParametersSet()
    {
        // The widget's key shares the dictionary with the level keys, so a level and the widget
        // that share a key map to one entry. The set is ordinal, matching the dictionary's
        // comparer.
        var drawn = Breadcrumbs.Select(level => level.Key).Append(Widget.Key).ToHashSet(StringComparer.Ordinal);
        // ToList snapshots the stale keys first, since removing while enumerating Items.Keys would
        // throw.
        foreach (var stale in Items.Keys.Where(key => !drawn.Contains(key)).ToList())
            Items.Remove(stale);
    }

    /// <summary>
    /// Focuses the named item. A key that is not rendered — a level popped off the trail — is a
    /// no-op.
    /// </summary>
    public ValueTask FocusAsync(string key) =>
        Items.TryGetValue(key, out var item) ? item.FocusAsync() : ValueTask.CompletedTask;
}
