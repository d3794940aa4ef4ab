using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>
/// A dropdown: one of a fixed set of choices, picked from the platform's own list.
/// </summary>
/// <remarks>Captured attributes land on the select (e.g. <c>id</c>, <c>aria-labelledby</c>).</remarks>
public sealed class Dropdown : ComponentBase
{
    /// <summary>The choices, in order.</summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<DropdownOption> Options { get; set; }

    /// <summary>The chosen option's key.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>Fires with the key of the option picked.</summary>
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private Task ChooseAsync(ChangeEventArgs chosen) =>
        ValueChanged.InvokeAsync(chosen.Value?.ToString() ?? string.Empty);

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "select");
        __builder.AddMultipleAttributes(1, AdditionalAttributes);
        __builder.AddAttribute(2, "class", "dropdown");
        __builder.AddAttribute(3, "disabled", Disabled);
        __builder.AddAttribute(4, "value", Value);
        __builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChooseAsync));

        foreach (var option in Options)
        {
            __builder.OpenElement(6, "option");
            __builder.SetKey(option.Key);
            __builder.AddAttribute(7, "value", option.Key);
            __builder.AddAttribute(8, "disabled", option.Disabled);
            __builder.AddAttribute(9, "title", option.Hint);
            __builder.AddContent(10, option.Text);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
