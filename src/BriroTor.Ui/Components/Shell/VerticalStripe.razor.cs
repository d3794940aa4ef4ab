/*
 * Renders a nav marked as a vertical toolbar. ChildContent fills the stripe, and the optional
 * Bottom content goes into its own div after it. Side Right adds an extra class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Components.Shell;

public sealed class VerticalStripe : ComponentBase
{
    private const string ScopeId = "b-z1tip2zsmg";

    [Parameter, EditorRequired] public required string Label { get; set; }
    [Parameter] public StripeSide Side { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment? Bottom { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        // Any Side other than Right adds no class and leaves "vertical-stripe " with a trailing
        // space.
        builder.AddAttribute(1, "class", "vertical-stripe " + (Side == StripeSide.Right ? "vertical-stripe-right" : null));
        builder.AddAttribute(2, "role", "toolbar");
        builder.AddAttribute(3, "aria-orientation", "vertical");
        builder.AddAttribute(4, "aria-label", Label);
        builder.AddAttribute(5, ScopeId);
        builder.AddContent(6, ChildContent);

        // Without a Bottom fragment, the wrapper div is not rendered at all.
        if (Bottom is not null)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "vertical-stripe-bottom");
            builder.AddAttribute(9, ScopeId);
            builder.AddContent(10, Bottom);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
