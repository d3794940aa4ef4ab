using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>
/// A one-line text field: its box, and under it the error while <see cref="Invalid"/>
/// holds, else the hint.
/// </summary>
/// <remarks>
/// Numbers stay text, so a half-typed value is the caller's to parse. An inline icon button at the
/// box's end (e.g. browse for a file) runs <see cref="OnInlineIcon"/>; while
/// <see cref="InlineIconUnavailable"/> says why not, it stays disabled with that reason as its tooltip.
/// Captured attributes land on the input (e.g. <c>aria-label</c>).
/// </remarks>
public sealed class TextField : ComponentBase
{
    private readonly string _own = $"text-field-{Guid.NewGuid():N}";
    private ElementReference _input;

    /// <summary>The typed text.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>Fires on every keystroke with the whole text.</summary>
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>The input's id, which a label's <c>for</c> points at.</summary>
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>Marks the field refused; the <see cref="Error"/> then replaces the hint.</summary>
    [Parameter]
    public bool Invalid { get; set; }

    /// <summary>Why the value is refused, shown while <see cref="Invalid"/> holds.</summary>
    [Parameter]
    public string? Error { get; set; }

    /// <summary>What the field wants, shown under it.</summary>
    [Parameter]
    public string? Hint { get; set; }

    [Parameter]
    public string? Placeholder { get; set; }

    /// <summary>Draws the text in the code font, for servers, paths and names.</summary>
    [Parameter]
    public bool Monospace { get; set; }

    /// <summary>Brings up the numeric keypad; the value stays text.</summary>
    [Parameter]
    public bool Numeric { get; set; }

    /// <summary>Hides what is typed.</summary>
    [Parameter]
    public bool Password { get; set; }

    /// <summary>The icon of the button at the box's end; no button when null.</summary>
    [Parameter]
    public string? InlineIcon { get; set; }

    /// <summary>The inline button's accessible name and tooltip.</summary>
    [Parameter]
    public string? InlineIconLabel { get; set; }

    /// <summary>Why the inline button cannot be used here; null when it can.</summary>
    [Parameter]
    public string? InlineIconUnavailable { get; set; }

    /// <summary>Fires when the inline button is pressed.</summary>
    [Parameter]
    public EventCallback OnInlineIcon { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private string InputId => Id ?? _own;

    private string BelowId => InputId + "-below";

    private bool Erring => Invalid && !string.IsNullOrEmpty(Error);

    /// <summary>Moves the keyboard focus into the field; only valid after the first render.</summary>
    public Task FocusAsync() => _input.FocusAsync().AsTask();

    private Task TypeAsync(ChangeEventArgs typed) =>
        ValueChanged.InvokeAsync(typed.Value?.ToString() ?? string.Empty);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class",
            "text-field " + (Invalid ? "text-field-invalid" : null) + " " + (Disabled ? "text-field-disabled" : null));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "text-field-box");

        builder.OpenElement(4, "input");
        // Spread first, so the fixed attributes below win over a caller's.
        builder.AddMultipleAttributes(5, AdditionalAttributes);
        builder.AddAttribute(6, "id", InputId);
        builder.AddAttribute(7, "type", Password ? "password" : "text");
        builder.AddAttribute(8, "inputmode", Numeric ? "numeric" : null);
        builder.AddAttribute(9, "class", "text-field-input " + (Monospace ? "text-field-monospace" : null));
        builder.AddAttribute(10, "value", Value);
        builder.AddAttribute(11, "placeholder", Placeholder);
        builder.AddAttribute(12, "disabled", Disabled);
        builder.AddAttribute(13, "spellcheck", "false");
        builder.AddAttribute(14, "aria-invalid", Invalid ? "true" : null);
        builder.AddAttribute(15, "aria-describedby", Erring || Hint != null ? BelowId : null);
        builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, TypeAsync));
        builder.AddElementReferenceCapture(17, input => _input = input);
        builder.CloseElement();

        if (InlineIcon != null)
        {
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "text-field-inline");
            builder.AddAttribute(21, "aria-label", InlineIconLabel);
            builder.AddAttribute(22, "title", InlineIconUnavailable ?? InlineIconLabel);
            builder.AddAttribute(23, "disabled", Disabled || InlineIconUnavailable != null);
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnInlineIcon));
            builder.OpenComponent<Icon>(25);
            builder.AddComponentParameter(26, "Name", InlineIcon);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        // The error takes the hint's place, so the line under the box never doubles.
        if (Erring)
        {
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "id", BelowId);
            builder.AddAttribute(29, "class", "text-field-error");
            builder.AddContent(30, Error);
            builder.CloseElement();
        }
        else if (Hint != null)
        {
            builder.OpenComponent<Hint>(31);
            builder.AddComponentParameter(32, "id", BelowId);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(hint => hint.AddContent(34, Hint)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
