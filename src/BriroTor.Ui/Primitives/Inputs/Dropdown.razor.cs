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

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", "dropdown");
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddAttribute(4, "value", Value);
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChooseAsync));

        foreach (var option in Options)
        {
            builder.OpenElement(6, "option");
            builder.SetKey(option.Key);
            builder.AddAttribute(7, "value", option.Key);
            builder.AddAttribute(8, "disabled", option.Disabled);
            builder.AddAttribute(9, "title", option.Hint);
            builder.AddContent(10, option.Text);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
