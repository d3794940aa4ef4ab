using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Actions;

/// <summary>
/// A labelled button: the primary fill or the secondary outlined action,
/// set by <see cref="Variant"/>.
/// </summary>
/// <remarks>
/// <see cref="Submit"/> makes it the form's own submit; off keeps it <c>type="button"</c>,
/// so handlers stay explicit rather than implicit in form markup.
/// </remarks>
public sealed class Button : ComponentBase
{
    /// <summary>Primary carries the fill; secondary is the outlined action.</summary>
    [Parameter]
    public ButtonVariant Variant { get; set; }

    /// <summary>Disables the button; clicks do nothing while this holds.</summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Renders <c>type="submit"</c> so it enters its form.
    /// Every other use leaves this off: <c>type="button"</c>, with <see cref="OnClick"/> the handler.
    /// </summary>
    [Parameter]
    public bool Submit { get; set; }

    /// <summary>Fires on click; skipped while <see cref="Disabled"/> holds.</summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>The button's label.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    private string Painted =>
        Variant == ButtonVariant.Primary ? "button-primary" : "button-secondary";

    /// <summary>
    /// Guards in code as well as through the disabled attribute, so an event dispatched anyway
    /// still does nothing.
    /// </summary>
    private Task ClickAsync()
    {
        if (Disabled)
        {
            return Task.CompletedTask;
        }

        return OnClick.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        // Defaults to "button" because a bare button inside a form would submit it.
        builder.AddAttribute(1, "type", Submit ? "submit" : "button");
        builder.AddAttribute(2, "class", "button " + Painted);
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
