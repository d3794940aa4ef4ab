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

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class",
            "text-field " + (Invalid ? "text-field-invalid" : null) + " " + (Disabled ? "text-field-disabled" : null));

        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "text-field-box");

        __builder.OpenElement(4, "input");
        // Spread first, so the fixed attributes below win over a caller's.
        __builder.AddMultipleAttributes(5, AdditionalAttributes);
        __builder.AddAttribute(6, "id", InputId);
        __builder.AddAttribute(7, "type", Password ? "password" : "text");
        __builder.AddAttribute(8, "inputmode", Numeric ? "numeric" : null);
        __builder.AddAttribute(9, "class", "text-field-input " + (Monospace ? "text-field-monospace" : null));
        __builder.AddAttribute(10, "value", Value);
        __builder.AddAttribute(11, "placeholder", Placeholder);
        __builder.AddAttribute(12, "disabled", Disabled);
        __builder.AddAttribute(13, "spellcheck", "false");
        __builder.AddAttribute(14, "aria-invalid", Invalid ? "true" : null);
        __builder.AddAttribute(15, "aria-describedby", Erring || Hint != null ? BelowId : null);
        __builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, TypeAsync));
        __builder.AddElementReferenceCapture(17, input => _input = input);
        __builder.CloseElement();

        if (InlineIcon != null)
        {
            __builder.OpenElement(18, "button");
            __builder.AddAttribute(19, "type", "button");
            __builder.AddAttribute(20, "class", "text-field-inline");
            __builder.AddAttribute(21, "aria-label", InlineIconLabel);
            __builder.AddAttribute(22, "title", InlineIconUnavailable ?? InlineIconLabel);
            __builder.AddAttribute(23, "disabled", Disabled || InlineIconUnavailable != null);
            __builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnInlineIcon));
            __builder.OpenComponent<Icon>(25);
            __builder.AddComponentParameter(26, "Name", InlineIcon);
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        __builder.CloseElement();

        // The error takes the hint's place, so the line under the box never doubles.
        if (Erring)
        {
            __builder.OpenElement(27, "span");
            __builder.AddAttribute(28, "id", BelowId);
            __builder.AddAttribute(29, "class", "text-field-error");
            __builder.AddContent(30, Error);
            __builder.CloseElement();
        }
        else if (Hint != null)
        {
            __builder.OpenComponent<Hint>(31);
            __builder.AddComponentParameter(32, "id", BelowId);
            __builder.AddAttribute(33, "ChildContent", (RenderFragment)(hint => hint.AddContent(34, Hint)));
            __builder.CloseComponent();
        }

        __builder.CloseElement();
    }
}
