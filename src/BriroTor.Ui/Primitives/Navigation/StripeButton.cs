/*
 * Renders a Tooltip whose child content is the button itself, so the label shows on hover while
 * aria-label names the button for screen readers. Selected drives both a class and aria-pressed. A
 * left click goes to OnClick and a right click to OnMenu, and the browser's own context menu is
 * suppressed only when OnMenu has a delegate. The element reference captured on render is what
 * FocusAsync uses to move focus to the button.
 */
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Navigation;

/// <summary>
/// One sidebar stripe button: an icon whose tooltip shows the label;
/// aria-label names it for assistive technology. With OnMenu, a right
/// click opens a context menu instead of the browser's.
/// </summary>
public sealed class StripeButton : ComponentBase
{
    [Parameter]
    public TooltipPlacement TooltipPlacement { get; set; } = TooltipPlacement.Right;

    [Parameter, EditorRequired]
    public required string Label { get; set; }

    [Parameter, EditorRequired]
    public required string Icon { get; set; }

    [Parameter]
    public bool Selected { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public EventCallback<MouseEventArgs> OnMenu { get; set; }

    /// <summary>
    /// _element is only set by the reference capture during rendering, so call this after the first
    /// render.
    /// </summary>
    public ValueTask FocusAsync() => _element.FocusAsync();

    private ElementReference _element;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Tooltip>(0);
        builder.AddComponentParameter(1, nameof(Tooltip.Text), Label);
        builder.AddComponentParameter(2, nameof(Tooltip.Placement), TooltipPlacement);
        // The fragment closes over this component, so Selected, Label and OnMenu are read afresh
        // each time the Tooltip renders it.
        builder.AddComponentParameter(3, nameof(Tooltip.ChildContent), (RenderFragment)(inner =>
        {
            inner.OpenElement(4, "button");
            inner.AddAttribute(5, "type", "button");
            inner.AddAttribute(6, "class", $"stripe-button {(Selected ? "stripe-button-selected" : null)}");
            inner.AddAttribute(7, "aria-label", Label);
            inner.AddAttribute(8, "aria-pressed", Selected ? "true" : "false");

            // Only with OnMenu does the button open a menu.
            inner.AddAttribute(9, "aria-haspopup", OnMenu.HasDelegate ? "menu" : null);
            inner.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            // The handler is bound even without OnMenu. An EventCallback with no delegate does
            // nothing when invoked, and since preventDefault is then off, a right click shows the
            // browser's menu.
            inner.AddAttribute(11, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenu));
            inner.AddEventPreventDefaultAttribute(12, "oncontextmenu", OnMenu.HasDelegate);
            inner.AddElementReferenceCapture(14, value => _element = value);

            inner.OpenComponent<Icon>(15);
            inner.AddComponentParameter(16, nameof(Icons.Icon.Name), Icon);

            // Section glyphs are 20 px on the stripe.
            inner.AddComponentParameter(17, nameof(Icons.Icon.Size), 20);
            inner.CloseComponent();
            inner.CloseElement();
        }));
        builder.CloseComponent();
    }
}
