using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>
/// One button of a segmented control, a radio among its siblings: the group owns which
/// one is chosen and which one takes the tab stop.
/// </summary>
/// <remarks>Captured attributes land on the button (e.g. <c>tabindex</c>).</remarks>
public sealed class SegmentedButton : ComponentBase
{
    /// <summary>Whether this is the chosen segment.</summary>
    [Parameter]
    public bool Selected { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>Fires on click; skipped while <see cref="Disabled"/> holds.</summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>The segment's label.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private Task ClickAsync() => Disabled ? Task.CompletedTask : OnClick.InvokeAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "role", "radio");
        builder.AddAttribute(4, "aria-checked", Selected ? "true" : "false");
        builder.AddAttribute(5, "class", "segmented-button " + (Selected ? "segmented-button-selected" : null));
        builder.AddAttribute(6, "disabled", Disabled);
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
        builder.AddContent(8, ChildContent);
        builder.CloseElement();
    }
}
