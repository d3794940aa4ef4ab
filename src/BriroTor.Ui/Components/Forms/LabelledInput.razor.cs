namespace BriroTor.Ui.Components.Forms;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

/// <summary>
///   A control with its <c>&lt;label&gt;</c>. The label points at the control
///   through <see cref="For"/> and may carry its own id. Indented inputs get
///   their own class.
/// </summary>
public sealed class LabelledInput : ComponentBase
{
    [Parameter, EditorRequired] public required string Label { get; set; }
    [Parameter] public string? LabelId { get; set; }
    [Parameter] public string? For { get; set; }
    [Parameter] public bool Indented { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A LabelledInput wraps a label and its control in one container, with the label first.
        builder.OpenElement(0, "div");
        // When not indented, the class ends in a trailing space, which is harmless.
        builder.AddAttribute(1, "class", "labelled-input " + (Indented ? "labelled-input-indented" : null));

        builder.OpenElement(2, "label");
        // Blazor omits null attributes, so no LabelId means no id and no For means no for link.
        // The caller then has to tie the label to the control another way.
        builder.AddAttribute(3, "id", LabelId);
        builder.AddAttribute(4, "for", For);
        builder.AddAttribute(5, "class", "labelled-input-label");
        builder.AddContent(6, Label);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "labelled-input-control");
        builder.AddContent(9, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
