using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Actions;

/// <summary>
/// A quiet text action: a green underlined link, a plain button so a handler, not a
/// navigation, answers a click.
/// </summary>
/// <remarks>
/// <see cref="External"/> adds the outward icon; <see cref="Dropdown"/> the chevron.
/// Captured attributes land on the button (e.g. <c>id</c> for <c>aria-describedby</c>).
/// </remarks>
public sealed class Link : ComponentBase
{
    /// <summary>Gives the link an outward icon, indicating it leaves the app.</summary>
    [Parameter]
    public bool External { get; set; }

    /// <summary>Gives the link a chevron down, indicating it opens a choice.</summary>
    [Parameter]
    public bool Dropdown { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>Fires on click.</summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>The link's label.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        // Spread before the fixed attributes, so a caller's type, class or onclick is overridden
        // by the ones below.
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "button");
        // A false flag contributes null, leaving only extra spaces in the class list, e.g. "link
        // " when neither is set.
        builder.AddAttribute(3, "class", "link " + (External ? "link-external" : null) + " " + (Dropdown ? "link-dropdown" : null));
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        // With both flags set only the outward icon shows; External wins the icon choice.
        if (External || Dropdown)
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "link-label");
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n        ");
            builder.OpenComponent<BriroTor.Ui.Primitives.Icons.Icon>(9);
            builder.AddComponentParameter(10, "Name", External ? "general/externalLink" : "general/chevronDown");
            builder.CloseComponent();
        }
        else
        {
            builder.AddContent(11, ChildContent);
        }
        builder.CloseElement();
    }
}
