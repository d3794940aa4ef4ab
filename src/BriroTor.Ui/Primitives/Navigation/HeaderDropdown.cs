/*
 * Renders one button holding the label and a chevron-down Icon inside a face span. Light only adds
 * a class, Expanded only drives aria-expanded, and a click is forwarded to the owner's OnClick.
 * The component keeps no open state of its own, so the owner has to flip Expanded after a click.
 */
using BriroTor.Ui.Primitives.Icons;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Navigation;

/// <summary>
/// The header bar's labelled control - a natural-width click target with a
/// caret-down trailer. <see cref="Light"/> before a colored surface;
/// <see cref="Expanded"/> marks the open menu.
/// </summary>
public sealed class HeaderDropdown : ComponentBase
{
    [Parameter, EditorRequired]
    public required string Id { get; set; }

    [Parameter, EditorRequired]
    public required string Label { get; set; }

    [Parameter]
    public bool Light { get; set; }

    [Parameter]
    public bool Expanded { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "type", "button");
        // When Light is false the null interpolates as empty, which leaves the class as
        // "header-dropdown " with a trailing space.
        builder.AddAttribute(3, "class",
            $"header-dropdown {(Light ? "header-dropdown-light" : null)}");
        builder.AddAttribute(4, "aria-haspopup", "menu");
        // aria-expanded is always written as "true" or "false", so a closed menu is reported as
        // collapsed rather than having no state.
        builder.AddAttribute(5, "aria-expanded", Expanded ? "true" : "false");
        builder.AddAttribute(6, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "header-dropdown-face");

        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "header-dropdown-text");
        builder.AddContent(11, Label);
        builder.CloseElement();

        builder.OpenComponent<Icon>(12);
        builder.AddComponentParameter(13, nameof(Icon.Name), "general/chevronDown");
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
