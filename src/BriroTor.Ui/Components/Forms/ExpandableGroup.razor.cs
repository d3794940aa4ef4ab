/*
 * Renders a section whose header button toggles its content between shown and inert. A click flips
 * Expanded and reports the new value through ExpandedChanged, so a parent using two-way binding
 * keeps the state. Ids derived from one per-instance value tie the section to its title and the
 * button to the content it controls.
 */
namespace BriroTor.Ui.Components.Forms;

using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>
///   Content behind a disclosure header. The header has a chevron and a title
///   and reports "collapsed" or "expanded". Its button points at the content it
///   controls, and a rule runs to the trailing edge. Collapsed content is inert.
/// </summary>
public sealed class ExpandableGroup : ComponentBase
{
    [Parameter, EditorRequired] public required string Title { get; set; }
    [Parameter] public bool Expanded { get; set; }
    [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// A fresh Guid per instance, written as 32 hex digits without hyphens, keeps the derived ids
    /// distinct when several groups share a page.
    /// </summary>
    readonly string _id = $"expandable-group-{Guid.NewGuid():N}";

    string TitleId => _id + "-title";
    string ContentId => _id + "-content";

    Task ToggleAsync()
    {
        // Flipped locally first so the next render shows the change even when no parent binds
        // ExpandedChanged; a parent that passes Expanded sets it again on its own next render.
        Expanded = !Expanded;

        return ExpandedChanged.InvokeAsync(Expanded);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "expandable-group");
        builder.AddAttribute(2, "aria-labelledby", TitleId);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "expandable-group-row");

        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "expandable-group-header");
        builder.AddAttribute(8, "aria-expanded", Expanded ? "true" : "false");
        builder.AddAttribute(9, "aria-controls", ContentId);
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
        builder.OpenComponent<Icon>(11);
        builder.AddComponentParameter(12, "Name", Expanded ? "forms/expandExpanded" : "forms/expandCollapsed");
        builder.CloseComponent();
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "id", TitleId);
        builder.AddAttribute(15, "class", "expandable-group-title");
        builder.AddContent(16, Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, "<span class=\"expandable-group-line\" aria-hidden=\"true\"></span>");
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "id", ContentId);
        // When expanded, the null adds nothing and leaves a trailing space in the class list.
        builder.AddAttribute(20, "class", "expandable-group-content " + (Expanded ? null : "expandable-group-content-collapsed"));
        // A boolean attribute value: true emits inert and false omits it, so collapsed content
        // can't be focused or clicked.
        builder.AddAttribute(21, "inert", !Expanded);
        builder.AddContent(22, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
