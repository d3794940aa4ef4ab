using System.Globalization;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;

namespace BriroTor.Ui.Components.Trees;

/// <summary>
/// One row of a tree: chevron, icon, text. Multi-select is the caller's rule, not the row's
/// </summary>
public sealed class TreeNode : ComponentBase
{
    const string TheScope = "b-qxzp90of11";

    /// <summary>
    /// Element id, the anchor for `aria-controls`
    /// </summary>
    [Parameter, EditorRequired]
    public required string Id { get; set; }

    /// <summary>
    /// Depth, `1` being a root
    /// </summary>
    [Parameter, EditorRequired]
    public required int Level { get; set; }

    /// <summary>
    /// Visible label
    /// </summary>
    [Parameter, EditorRequired]
    public required string Text { get; set; }

    /// <summary>
    /// Substring of <see cref="Text"/> marked as matched
    /// </summary>
    /// <remarks>
    /// Matched case-insensitively, every occurrence; an empty value leaves the label unmarked
    /// </remarks>
    [Parameter]
    public string? Highlight { get; set; }

    /// <summary>
    /// Icon name shown left of the text
    /// </summary>
    [Parameter]
    public string? Icon { get; set; }

    /// <summary>
    /// Muted trailing detail (`2/1`, `3`)
    /// </summary>
    [Parameter]
    public string? Hint { get; set; }

    /// <summary>
    /// Native tooltip, usually the full topic name when <see cref="Text"/> is ellipsed
    /// </summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Swaps the icon for a loader until data arrives
    /// </summary>
    [Parameter]
    public bool Loading { get; set; }

    /// <summary>
    /// Whether the row has children, double-click then expands instead of activating
    /// </summary>
    /// <remarks>
    /// Also what shows the chevron and `aria-expanded`; keep it fresh as children load
    /// </remarks>
    [Parameter]
    public bool Branch { get; set; }

    /// <summary>
    /// Whether the chevron points down
    /// </summary>
    [Parameter]
    public bool Expanded { get; set; }

    /// <summary>
    /// Pressed and focused at once, **exactly one** per tree
    /// </summary>
    [Parameter]
    public bool Selected { get; set; }

    /// <summary>
    /// No action behind the row, so it neither selects, activates nor opens a menu
    /// </summary>
    [Parameter]
    public bool Placeholder { get; set; }

    /// <summary>
    /// Row-click, the commit of the whole contract
    /// </summary>
    [Parameter]
    public EventCallback OnSelect { get; set; }

    /// <summary>
    /// Chevron-click and double-click on a branch, expand state is the caller's
    /// </summary>
    [Parameter]
    public EventCallback OnToggle { get; set; }

    /// <summary>
    /// Double-click on a row without children
    /// </summary>
    [Parameter]
    public EventCallback OnActivate { get; set; }

    /// <summary>
    /// Right-click, the keyboard's context-menu key included
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnMenu { get; set; }

    /// <summary>
    /// Splits Text into runs in order, each flagged when it is a match, so concatenating the runs
    /// gives back Text. For Text "orders-orders" and Highlight "ORD" the runs are ("ord", true),
    /// ("ers-", false), ("ord", true), ("ers", false)
    /// </summary>
    IReadOnlyList<(string Text, bool Marked)> Pieces
    {
        get
        {
            // An empty Highlight has to return here, because IndexOf with an empty value finds
            // index 0 on every pass and start would never move
            if (string.IsNullOrEmpty(Highlight))
                return [(Text, false)];

            var pieces = new List<(string, bool)>();
            var start = 0;
            var index = Text.IndexOf(Highlight, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                if (index > start)
                    pieces.Add((Text[start..index], false));
                // The slice is taken from Text, not from Highlight, so a match keeps the casing of
                // the label rather than the casing that was typed
                pieces.Add((Text.Substring(index, Highlight.Length), true));
                // The next search starts past the whole match, so occurrences never overlap: "aaa"
                // with "aa" marks only the first two characters
                start = index + Highlight.Length;
                index = Text.IndexOf(Highlight, start, StringComparison.OrdinalIgnoreCase);
            }
            // A trailing unmarked run is added only when text is left over, so a label that ends
            // in a match ends on a marked run
            if (start < Text.Length)
                pieces.Add((Text[start..], false));
            return pieces;
        }
    }

    /// <summary>
    /// Roots sit at depth zero here because Level starts at 1; Level 3 gives "--tree-node-depth:
    /// 2". The invariant culture keeps the number in a form CSS can read
    /// </summary>
    string Indent => string.Create(CultureInfo.InvariantCulture, $"--tree-node-depth: {Level - 1}");

    Task SelectAsync() => Placeholder ? Task.CompletedTask : OnSelect.InvokeAsync();
    Task ToggleAsync() => Branch ? OnToggle.InvokeAsync() : Task.CompletedTask;
    /// <summary>
    /// Branch wins over Placeholder, so a placeholder row that has children still expands on
    /// double-click
    /// </summary>
    Task DoublePressAsync() => Branch ? OnToggle.InvokeAsync() : Placeholder ? Task.CompletedTask : OnActivate.InvokeAsync();
    Task MenuAsync(MouseEventArgs pressed) => Placeholder ? Task.CompletedTask : OnMenu.InvokeAsync(pressed);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "role", "treeitem");
        // Blazor writes a null in the concatenation as empty, so an unselected, real row gets the
        // class "tree-node  " with trailing spaces
        builder.AddAttribute(3, "class", "tree-node " + (Selected ? "tree-node-selected" : null) + " " + (Placeholder ? "tree-node-placeholder" : null));
        builder.AddAttribute(4, "style", Indent);
        builder.AddAttribute(5, "title", Title);
        builder.AddAttribute(6, "aria-level", Level);
        // A leaf carries no aria-expanded at all, since null drops the attribute rather than
        // writing "false"
        builder.AddAttribute(7, "aria-expanded", Branch ? Expanded ? "true" : "false" : null);
        // Placeholders drop aria-selected entirely, so assistive tech does not announce them as
        // selectable
        builder.AddAttribute(8, "aria-selected", Placeholder ? null : Selected ? "true" : "false");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAsync));
        builder.AddAttribute(10, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, DoublePressAsync));
        builder.AddAttribute(11, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, MenuAsync));
        // Keeps the browser's own context menu from opening over the app's
        builder.AddEventPreventDefaultAttribute(12, "oncontextmenu", true);
        // The scope attribute is what lets the component's isolated CSS match; every element the
        // stylesheet targets carries it
        builder.AddAttribute(13, TheScope);

        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "tree-node-chevron");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
        // Without this, a chevron click would bubble up to the row and select it as well as
        // toggling it
        builder.AddEventStopPropagationAttribute(17, "onclick", true);
        builder.AddAttribute(18, TheScope);
        if (Branch)
        {
            builder.OpenComponent<Primitives.Icons.Icon>(19);
            builder.AddComponentParameter(20, "Name", Expanded ? "general/chevronDown" : "general/chevronRight");
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n    ");

        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "class", "tree-node-content");
        builder.AddAttribute(24, TheScope);
        if (Loading)
        {
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "tree-node-icon");
            builder.AddAttribute(27, TheScope);
            builder.OpenComponent<Loader>(28);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (Icon is not null)
        {
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "tree-node-icon");
            builder.AddAttribute(31, TheScope);
            builder.OpenComponent<Primitives.Icons.Icon>(32);
            builder.AddComponentParameter(33, "Name", Icon);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(34, "span");
        builder.AddAttribute(35, "class", "tree-node-text");
        builder.AddAttribute(36, TheScope);
        foreach (var (text, marked) in Pieces)
        {
            if (marked)
            {
                builder.OpenElement(37, "mark");
                builder.AddAttribute(38, "class", "tree-node-match");
                builder.AddAttribute(39, TheScope);
                builder.AddContent(40, text);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(41, text);
            }
        }
        builder.CloseElement();

        // A null Hint renders no span at all, while an empty string still renders an empty one
        if (Hint is not null)
        {
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "tree-node-hint");
            builder.AddAttribute(44, TheScope);
            builder.OpenComponent<Primitives.Feedback.Hint>(45);
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(content => content.AddContent(47, Hint)));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
