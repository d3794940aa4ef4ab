using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// A hint: the small secondary text that says more about what stands beside it.
/// </summary>
/// <remarks>
/// Captured attributes land on the span, e.g. <c>id</c> for <c>aria-describedby</c>.
/// </remarks>
public sealed class Hint : ComponentBase
{
    /// <summary>Escape hatch for stray attributes, such as the id a field points at.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>The hint's text.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", "hint");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
