using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>
/// A text area: the several-line twin of <see cref="TextField"/>, with the same error and
/// hint under it, drawn in the code font.
/// </summary>
public sealed class TextArea : ComponentBase
{
    private readonly string _own = $"text-area-{Guid.NewGuid():N}";
    private ElementReference _area;

    /// <summary>The typed text.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>Fires on every keystroke with the whole text.</summary>
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>The area's id, which a label's <c>for</c> points at.</summary>
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>Marks the area refused; the <see cref="Error"/> then replaces the hint.</summary>
    [Parameter]
    public bool Invalid { get; set; }

    /// <summary>Why the value is refused, shown while <see cref="Invalid"/> holds.</summary>
    [Parameter]
    public string? Error { get; set; }

    /// <summary>What the area wants, shown under it.</summary>
    [Parameter]
    public string? Hint { get; set; }

    [Parameter]
    public string? Placeholder { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private string AreaId => Id ?? _own;

    private string BelowId => AreaId + "-below";

    private bool Erring => Invalid && !string.IsNullOrEmpty(Error);

    /// <summary>Moves the keyboard focus into the area; only valid after the first render.</summary>
    public Task FocusAsync() => _area.FocusAsync().AsTask();

    private Task TypeAsync(ChangeEventArgs typed) =>
        ValueChanged.InvokeAsync(typed.Value?.ToString() ?? string.Empty);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class",
            "text-area " + (Invalid ? "text-area-invalid" : null) + " " + (Disabled ? "text-area-disabled" : null));

        builder.OpenElement(2, "textarea");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "id", AreaId);
        builder.AddAttribute(5, "class", "text-area-input");
        builder.AddAttribute(6, "value", Value);
        builder.AddAttribute(7, "placeholder", Placeholder);
        builder.AddAttribute(8, "disabled", Disabled);
        builder.AddAttribute(9, "spellcheck", "false");
        builder.AddAttribute(10, "aria-invalid", Invalid ? "true" : null);
        builder.AddAttribute(11, "aria-describedby", Erring || Hint != null ? BelowId : null);
        builder.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, TypeAsync));
        builder.AddElementReferenceCapture(13, area => _area = area);
        builder.CloseElement();

        if (Erring)
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "id", BelowId);
            builder.AddAttribute(16, "class", "text-area-error");
            builder.AddContent(17, Error);
            builder.CloseElement();
        }
        else if (Hint != null)
        {
            builder.OpenComponent<Hint>(18);
            builder.AddComponentParameter(19, "id", BelowId);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(hint => hint.AddContent(21, Hint)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
