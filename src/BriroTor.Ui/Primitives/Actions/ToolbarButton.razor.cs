using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Actions;

/// <summary>
/// A document or table toolbar button: a text button for a single Setting, an icon
/// button for an action grouped with others.
/// </summary>
/// <remarks>
/// Text keeps filled green while the Setting is on (<see cref="Pressed"/>); an icon may drop its
/// label but gains a tooltip, the label doubling as the <c>aria-label</c>.
/// Tab its text buttons, arrow its icon buttons (the roving-tabindex lineage), where the
/// outer owner drives it through <see cref="FocusAsync"/> with no focus handling of its own.
/// <see cref="Dropdown"/> adds the chevron down character to the icon button.
/// </remarks>
public sealed class ToolbarButton : ComponentBase
{
    // The root the roving-tabindex owner focuses programmatically as arrows move the selection.
    private ElementReference _element;

    /// <summary>What the action reads as; for the icon variant the tooltip and the <c>aria-label</c> both carry it.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>The 16px stroke icon, required on the icon variant and a quiet character beside a text one.</summary>
    [Parameter]
    public string? Icon { get; set; }

    /// <summary>Renders the text button, e.g. "Bold", with its label visible.</summary>
    [Parameter]
    public bool ShowLabel { get; set; }

    /// <summary>Adds the chevron down character reading as a menu or picker, like Options.</summary>
    [Parameter]
    public bool Dropdown { get; set; }

    /// <summary>The Setting the button turns on and off, filled while it is on.</summary>
    [Parameter]
    public bool Pressed { get; set; }

    /// <summary>Disables the button; clicks do nothing while this holds.</summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>Where the variant's tooltip rests; most sit below, a toolbar's right edge asks for left.</summary>
    [Parameter]
    public TooltipPlacement Placement { get; set; }

    /// <summary>Escape hatch for stray attributes.</summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>Fires on click.</summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>
    /// Moves DOM focus to this button, the outer owner's way of seating the tabbable button as
    /// arrows move the selection.
    /// </summary>
    public ValueTask FocusAsync() => _element.FocusAsync();

    /// <summary>
    /// Runs on every parameter set, so losing the icon later also throws.
    /// </summary>
    protected override void OnParametersSet()
    {
        // An icon button with no label and no icon cannot say what it does.
        if (!ShowLabel && Icon is null)
        {
            // Text buttons need no icon; only the label-less icon variant requires one.
            throw new InvalidOperationException($"The icon button '{Label}' is drawn by its icon, and was given none.");
        }
    }

    private Task ClickAsync()
    {
        if (Disabled)
        {
            return Task.CompletedTask;
        }

        return OnClick.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowLabel)
        {
            builder.OpenElement(0, "button");
            // Captured attributes go first so the fixed type, class and handler below take
            // precedence.
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "class", "toolbar-button toolbar-button-text " + (Pressed ? "toolbar-button-pressed" : null));
            // Null rather than "false" drops the attribute when off, so the button is not
            // announced as a toggle.
            builder.AddAttribute(4, "aria-pressed", Pressed ? "true" : null);
            builder.AddAttribute(5, "disabled", Disabled);
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            // Both variants capture into the same field; only one renders at a time, so FocusAsync
            // reaches whichever is shown.
            builder.AddElementReferenceCapture(7, value => _element = value);
            if (Icon is not null)
            {
                builder.OpenComponent<BriroTor.Ui.Primitives.Icons.Icon>(8);
                builder.AddComponentParameter(9, "Name", Icon);
                builder.CloseComponent();
            }
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "toolbar-button-label");
            builder.AddContent(12, Label);
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // The icon variant sits inside a Tooltip, which owns the hover and focus timing; the text
        // variant needs none since its label is visible.
        builder.OpenComponent<Tooltip>(13);
        builder.AddComponentParameter(14, "Text", Label);
        builder.AddComponentParameter(15, "Placement", Placement);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(17, "button");
            content.AddMultipleAttributes(18, AdditionalAttributes);
            content.AddAttribute(19, "type", "button");
            content.AddAttribute(20, "class", "toolbar-button toolbar-button-icon " + (Pressed ? "toolbar-button-pressed" : null));
            content.AddAttribute(21, "aria-pressed", Pressed ? "true" : null);
            // The visible text is gone here, so the label becomes the accessible name.
            content.AddAttribute(22, "aria-label", Label);
            content.AddAttribute(23, "disabled", Disabled);
            content.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            content.AddElementReferenceCapture(25, value => _element = value);
            content.OpenComponent<BriroTor.Ui.Primitives.Icons.Icon>(26);
            content.AddComponentParameter(27, "Name", Icon);
            content.CloseComponent();
            // Dropdown applies only to the icon variant; the text branch ignores it.
            if (Dropdown)
            {
                content.OpenElement(28, "span");
                content.AddAttribute(29, "class", "toolbar-button-dropdown");
                content.OpenComponent<BriroTor.Ui.Primitives.Icons.Icon>(30);
                content.AddComponentParameter(31, "Name", "dropdown");
                content.CloseComponent();
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
