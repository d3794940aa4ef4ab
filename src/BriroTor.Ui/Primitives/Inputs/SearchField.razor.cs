using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>
/// A search box: the magnifier and the text searched for, reported on every keystroke.
/// <see cref="Flat"/> drops the border, for a box inside a toolbar or tool window.
/// </summary>
/// <remarks>Captured attributes land on the input (e.g. <c>aria-label</c>).</remarks>
public sealed class SearchField : ComponentBase
{
    private ElementReference _input;

    /// <summary>What is searched for.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>Fires on every keystroke with the whole text.</summary>
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public string? Placeholder { get; set; }

    /// <summary>Borderless, for a box set into a bar.</summary>
    [Parameter]
    public bool Flat { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>Moves the keyboard focus into the box; only valid after the first render.</summary>
    public ValueTask FocusAsync() => _input.FocusAsync();

    private Task TypeAsync(ChangeEventArgs typed) =>
        ValueChanged.InvokeAsync(typed.Value?.ToString() ?? string.Empty);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "search-field " + (Flat ? "search-field-flat" : null));

        builder.OpenComponent<Icon>(2);
        builder.AddComponentParameter(3, "Name", "general/search");
        builder.CloseComponent();

        builder.OpenElement(4, "input");
        builder.AddMultipleAttributes(5, AdditionalAttributes);
        builder.AddAttribute(6, "type", "search");
        builder.AddAttribute(7, "role", "searchbox");
        builder.AddAttribute(8, "class", "search-field-input");
        builder.AddAttribute(9, "value", Value);
        builder.AddAttribute(10, "placeholder", Placeholder);
        builder.AddAttribute(11, "spellcheck", "false");
        builder.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, TypeAsync));
        builder.AddElementReferenceCapture(13, input => _input = input);
        builder.CloseElement();

        builder.CloseElement();
    }
}
